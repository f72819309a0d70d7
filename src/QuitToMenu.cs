/*
 * On click, logs the time and asks the Oculus platform UI to show its quit confirmation; no menu
 * scene is loaded here.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class QuitToMenu : MonoBehaviour {
    [SerializeField] private VRInteractiveItem m_InteractiveItem;

    void OnEnable()
    {
        m_InteractiveItem.OnClick += quitToMenu;
    }

    void OnDisable()
    {
        m_InteractiveItem.OnClick -= quitToMenu;
    }

    void quitToMenu ()
    {
        Debug.Log("[PlatformUI-ConfirmQuit] Showing @ " + Time.time);
        
        OVRManager.PlatformUIConfirmQuit();
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
