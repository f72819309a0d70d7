/*
 * Gaze button whose click tells UpgradingUI to change the shown object, in the direction set by
 * isRight.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class SwipeUpgrade : MonoBehaviour {
    [SerializeField]
    private VRInteractiveItem m_InteractiveItem;
    public bool isRight;

    UpgradingUI upgradeUI;




    private void OnEnable()
    {
        m_InteractiveItem.OnClick += changeObject;
        // Looked up again each time the button is enabled.
        upgradeUI = FindObjectOfType<UpgradingUI>();
    }

    private void OnDisable()
    {
        m_InteractiveItem.OnClick -= changeObject;
    }

    void changeObject()
    {
        upgradeUI.changeObject(isRight);
    }


    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
