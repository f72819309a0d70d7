/*
 * Opens the arrow upgrade menu when its VR interactive item is clicked, passing this object's
 * position, the "ArrowUpgrades" label and itself to UpgradingUI.setUp.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class ArrowUpgrade : MonoBehaviour {

    [SerializeField] private VRStandardAssets.Utils.VRInteractiveItem m_InteractiveItem;
    UpgradingUI upgradingUI;

    private void OnEnable()
    {
        // Subscribing in OnEnable and unsubscribing in OnDisable keeps clicks from reaching this
        // object while it is disabled.
        m_InteractiveItem.OnClick += openArrowUpgrade;
    }


    private void OnDisable()
    {
        m_InteractiveItem.OnClick -= openArrowUpgrade;
    }

    // Use this for initialization
    void Start () {
        upgradingUI = FindObjectOfType<UpgradingUI>();
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    void openArrowUpgrade()
    {
        upgradingUI.setUp(transform.position, "ArrowUpgrades", gameObject);
    }
}
