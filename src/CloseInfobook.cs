using UnityEngine;
using VRStandardAssets.Utils;

public class CloseInfobook : MonoBehaviour {
    [SerializeField]
    private VRInteractiveItem m_InteractiveItem;                        // The interactive item for where the user should click to close the page.
    public GameObject pageToClose;

    /// <summary>
    /// Takes the VRInteractiveItem from this object, replacing any inspector value. Awake runs
    /// before OnEnable subscribes to it.
    /// </summary>
    private void Awake()
    {
        m_InteractiveItem = GetComponent<VRInteractiveItem>();
    }

    private void OnEnable()
    {
        m_InteractiveItem.OnClick += openPage;
    }
    private void OnDisable()
    {
        m_InteractiveItem.OnClick -= openPage;
    }
    /// <summary>
    /// Hides pageToClose and also this button's parent object.
    /// </summary>
    private void openPage()
    {
        pageToClose.SetActive(false);
        transform.parent.gameObject.SetActive(false);
    }
}
