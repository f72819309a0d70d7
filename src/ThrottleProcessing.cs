using UnityEngine;

public class ThrottleProcessing : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Asks the headset for a low CPU and GPU clock level when this object starts.
        OVRPlugin.cpuLevel = 1;
        OVRPlugin.gpuLevel = 1;
    }
}
