/*
 * Scales the object from its Awake-time scale by three per-axis curves sampled at elapsed time
 * times Speed, restarting on each enable. WaitingCanvas calls OnEnable directly to replay the
 * pulse.
 */
using UnityEngine;

public class SimpleSizeAnim : MonoBehaviour {

    public AnimationCurve XCurve;
    public AnimationCurve YCurve;
    public AnimationCurve ZCurve;

    public float Speed = 2;

    private Vector3 initialSize;
    private float timeEnable;

    private void Awake()
    {
        initialSize = transform.localScale;
    }

    // Use this for initialization
    public void OnEnable () {
        // Resetting and then evaluating at once makes the first frame already show the curves at
        // time 0; e.g. with Speed 2, 0.5 s later they are sampled at 1.
        transform.localScale = initialSize;

        timeEnable = Time.time;
        Update();
	}
	
	// Update is called once per frame
	void Update () {
        float time = (Time.time - timeEnable) * Speed;

        transform.localScale = new Vector3(initialSize.x * XCurve.Evaluate(time), initialSize.y * YCurve.Evaluate(time), initialSize.z * ZCurve.Evaluate(time));
	}
}
