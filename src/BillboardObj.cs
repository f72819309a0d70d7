using UnityEngine;

public class BillboardObj : MonoBehaviour {

    private Transform viewpoint;
	// Use this for initialization
	void Start () {
        viewpoint = GameObject.Find("Player").transform;
	}
	
	// Update is called once per frame
	void Update () {
        transform.LookAt(viewpoint);
        // LookAt aims the local Z axis at the player; the -90° yaw turns the model's facing side
        // toward the viewer.
        transform.Rotate(new Vector3(0, -90));
	}
}
