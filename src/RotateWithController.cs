/*
 * Each frame the controller is connected and active, pulls this object toward the followed model's
 * rotation and toward a point 0.5 above it.
 */
using UnityEngine;

public class RotateWithController : MonoBehaviour {
    public GameObject modelToFollow;
    private ModeManager mm;
    private bool turn;	

	// Use this for initialization
	void Start () {
        mm = FindObjectOfType<ModeManager>();
        turn = mm.gearController.getConnected();
	}
	
	// Update is called once per frame
	void Update () {
        turn = mm.gearController.getConnectedAndActive();

        if (turn) {
            // The blend factor is total unscaled time times 0.5, clamped to 1, so from two seconds
            // on the object matches the target every frame.
            transform.rotation = Quaternion.Slerp(transform.rotation, modelToFollow.transform.rotation,
                Time.unscaledTime * 0.5f);

            transform.position = Vector3.Lerp(transform.position, modelToFollow.transform.position + new Vector3 (0, 0.5f, 0),
                Time.unscaledTime * 0.5f);
            }
    }
}
