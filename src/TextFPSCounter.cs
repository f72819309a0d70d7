/*
 * Shows the frame rate in a UI Text, averaged over windows of just over half a second of unscaled
 * time; the F key toggles it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextFPSCounter : MonoBehaviour
{
	public Text		text;
    private const int targetFPS = 60;
    private const float updateInterval = 0.5f;
    private int		framesCount;
    private float	framesTime;


    public bool show = true;
    void Start()
	{
        if (text == null) {
            text = GetComponent<Text>();
        }
        show = true;
    }

	void Update()
	{
        if ( Input.GetKeyDown( KeyCode.F ) ) {
            show = !show;
        }

        framesCount++;
        framesTime += Time.unscaledDeltaTime;
        // Example: 33 frames in 0.55 seconds give 60.00 FPS, green since it is above 55; above 30
        // is yellow, anything lower red.
        if ( framesTime > updateInterval ) {
            if ( text != null ) {
                if ( show ) {
                    float fps = framesCount / framesTime;
                    text.text = string.Format( "{0:F2} FPS", fps );
                    text.color = fps > targetFPS - 5.0f ? Color.green : ( fps > targetFPS - 30.0f ? Color.yellow : Color.red );
                }
                else {
                    text.text = string.Empty;
                }
            }

            // Counters reset each window, even while hidden.
            framesCount = 0;
            framesTime = 0;
        }
    }
}
