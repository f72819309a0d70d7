/*
 * Gaze button whose click starts the UI Stats panel's Pulse effect and activates its triggerStart.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class StartTutorial : MonoBehaviour {
    [SerializeField]
    private VRInteractiveItem m_InteractiveItem;

    public GameObject UI_stats;

    private void OnEnable()
    {
        // Removed again in OnDisable so a disabled button no longer responds.
        m_InteractiveItem.OnClick += startPulse;
    }

    private void OnDisable()
    {
        m_InteractiveItem.OnClick -= startPulse;
    }

    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void startPulse()
    {
        UI_stats.GetComponent<Pulse>().StartPulse();
        UI_stats.GetComponent<triggerStart>().activate();
    }
}
