/*
 * Forwards clicks on a serialized VR interactive item to UpgradingUI.chooseObject, subscribing
 * only while enabled.
 */
using UnityEngine;
using VRStandardAssets.Utils;
using UnityEngine.SceneManagement;

public class ChooseTowerUI : MonoBehaviour {

    [SerializeField]
    private VRInteractiveItem m_InteractiveItem;

    private UpgradingUI upgradingUI;

    private void OnEnable()
    {
        // m_InteractiveItem must be assigned in the inspector, since the code never looks it up.
        m_InteractiveItem.OnClick += chooseObject;
    }

    private void OnDisable()
    {
        m_InteractiveItem.OnClick -= chooseObject;
    }

    private void chooseObject()
    {
        upgradingUI.chooseObject();
    }

    // Use this for initialization
    void Start() {
        upgradingUI = FindObjectOfType<UpgradingUI>();
    }

    // Update is called once per frame
    void Update() {
        
    }
}
