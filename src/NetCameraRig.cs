/*
 * Each frame, enables the NetVREyeRaycaster that matches whether the Gear VR controller is
 * connected and disables the other. BowFollowTransform hands out the matching bow anchor under the
 * same test, and in the editor a serialized flag can force the connected case.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class NetCameraRig : MonoBehaviour
{
    [SerializeField]
    private OVRGearVrController m_GearController;

    [SerializeField]
    private Transform m_NonConrollerBowTransform;

    [SerializeField]
    private Transform m_ConrollerBowTransform;

    [SerializeField]
    private Transform m_Head;

    [SerializeField]
    private NetVREyeRaycaster m_NonControllerRaycaster;    

    [SerializeField]
    private NetVREyeRaycaster m_ControllerRaycaster;

    [SerializeField]
    private bool m_IsControllerConnectedInEditor;



    public bool IsContorllerConnected
    {
        get
        {
            // In the editor with the flag set, this reports connected without asking the
            // controller; in every other case the controller's own answer is used.
            return Application.isEditor && m_IsControllerConnectedInEditor ? true : m_GearController.getConnected();
        }
    }

    public Transform BowFollowTransform
    {
        get
        {
            return IsContorllerConnected ? m_ConrollerBowTransform : m_NonConrollerBowTransform;
        }
    }

    public Transform Head
    {
        get
        {
            return m_Head;
        }
    }


    private void Update()
    {
        m_NonControllerRaycaster.enabled = !IsContorllerConnected;
        m_ControllerRaycaster.enabled = IsContorllerConnected;
    }
}
