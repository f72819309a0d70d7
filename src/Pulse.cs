using UnityEngine;

public class Pulse : MonoBehaviour
{
    Vector3 ogScale;
    public float limit; // limit of growth 
    public float damp; //damping factor for growth
    public bool pulseStarted; //to control execution

    // Use this for initialization
    void Start()
    {
        ogScale = transform.localScale;

    }

    public void StartPulse()
    {
        pulseStarted = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (pulseStarted)
        {
            // PingPong moves between 0 and limit over time. With limit 1 and damp 10, each axis
            // grows by at most 0.1.
            float pulseScale = Mathf.PingPong(Time.time, limit);
            transform.localScale = ogScale + new Vector3(pulseScale / damp, pulseScale / damp, pulseScale / damp);

        }
    }

    //allows tower to destroy pulse when it has been leveled and re-apply pulse again
    public void Reset()
    {
        transform.localScale = ogScale;
        Destroy(this);
    }
}
