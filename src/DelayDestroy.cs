using UnityEngine;

public class DelayDestroy : MonoBehaviour {
    public float seconds;
    // Use this for initialization
    void Start () {
        // Destroys this object the given number of seconds after Start; zero or less destroys it
        // at the end of the frame.
        Destroy(gameObject, seconds);
	}
}
