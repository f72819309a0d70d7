/*
 * Moves the bow rig each frame between the Gear VR controller and the player's head, depending on
 * whether the controller is connected and active. bindToController parents the rig to the
 * controller model and enables RotateWithController. bindToCamera parents it to the Player object
 * and enables UIMovement instead. Each binding also resets the scale and some child positions for
 * that mount.
 */
using UnityEngine;

public class ArrowParent : MonoBehaviour {

    ModeManager mm;

    public Transform mainCam;
    public Transform controllerModel;
    public OVRGearVrController controller;
    OVRInput.Controller currentController;

    // Use this for initialization
    void Start () {
        mm = FindObjectOfType<ModeManager>();

        controller = FindObjectOfType<OVRGearVrController>();
        // Start reads the connection state through ModeManager's controller, while Update uses the
        // OVRGearVrController found here.
        if (mm.gearController.getConnected())
        {
            bindToController();
        }
        else
        {
            bindToCamera();
        }
	}
	
	// Update is called once per frame
	void Update () {
        
        if (controller.getConnectedAndActive())
        {
            bindToController();
        }
        else
        {
            bindToCamera();
        }

    }

    void bindToCamera()
    {
        transform.parent = GameObject.Find("Player").transform;
        GetComponent<VRStandardAssets.Utils.UIMovement>().enabled = true;
        GetComponent<RotateWithController>().enabled = false;

        if (transform.FindChild("bow"))
        {
            transform.localScale = new Vector3(0.4020813f, 0.4020813f, 0.4020813f);
            transform.FindChild("bow").transform.localPosition = Vector3.zero;
        }

        if (transform.FindChild("crossbow"))
        {
            transform.localScale = new Vector3(0.4020813f, 0.4020813f, 0.4020813f);
        }else if (transform.GetChild(0).FindChild("FirePos"))
        {
            transform.GetChild(0).FindChild("FirePos").transform.localPosition = Vector3.zero;
        }
    }

    void bindToController()
    {
        transform.parent = controllerModel;
        GetComponent<VRStandardAssets.Utils.UIMovement>().enabled = false;
        GetComponent<RotateWithController>().enabled = true;

        // Objects whose name contains "PowerUpTimer" keep their own scale when mounted on the
        // controller.
        if (!gameObject.name.Contains("PowerUpTimer"))
        {
            transform.localScale = new Vector3(0.4020815f, 0.4020815f, 0.4020815f);
        }
        if (transform.FindChild("bow"))
        {
            transform.FindChild("bow").transform.localPosition = new Vector3(0f, 0f, 0.43f);
        }

    }
}
