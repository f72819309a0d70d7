using UnityEngine;

/// <summary>
/// sensitivity is only stored here.
/// </summary>
public class GearTest : MonoBehaviour {
    public float sensitivity;
	// Use this for initialization
	void Start () {
    }
}
