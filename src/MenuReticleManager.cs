/*
 * Each frame, hides the gaze reticle while a Gear VR controller is connected and shows it
 * otherwise, using the reticle and controller found at start.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class MenuReticleManager : MonoBehaviour {
    private Reticle m_Reticle;
    private OVRGearVrController gearController;

	// Use this for initialization
	void Start () {
        m_Reticle = FindObjectOfType<Reticle>();
        gearController = FindObjectOfType<OVRGearVrController>();
    }
	
	// Update is called once per frame
	void Update () {
        if (gearController.getConnected()) {
            m_Reticle.Hide();
            }
        else {
            m_Reticle.Show();
            }
    }
}
