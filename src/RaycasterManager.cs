using UnityEngine;
using VRStandardAssets.Utils;

public class RaycasterManager : MonoBehaviour {
    public VREyeRaycaster cameraRay;
    public VREyeRaycaster controllerRay;
    public OVRGearVrController gearController;
    public Reticle m_Reticle;

	void OnEnable () {
        VREyeRaycaster[] raycasters = FindObjectsOfType<VREyeRaycaster>();
        gearController = FindObjectOfType<OVRGearVrController>();
        m_Reticle = FindObjectOfType<Reticle>();

        // Any raycaster not flagged isCamera becomes the controller ray. If several are found, the
        // last one wins.
        foreach (VREyeRaycaster ray in raycasters)
        {
            if (ray.isCamera)
            {
                cameraRay = ray;
            }
            else
            {
                controllerRay = ray;
            }
        }

        if (gearController.getConnected()) { //no "Active" check because this is only called at the start of the game
            m_Reticle.Hide();
        }
        else { m_Reticle.Show(); }
    }
	
	// Update is called once per frame
	void Update () {
        //when controller starts being used, put true
        if (gearController.getConnectedAndActive()) {
            cameraRay.enabled = false;
            controllerRay.enabled = true;
        }
        else {
            cameraRay.enabled = true;
            controllerRay.enabled = false;
        }
    }

}
