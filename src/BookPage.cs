/*
 * Turns a page in a VR book: clicking the item activates pageToOpen and hides this object's
 * parent.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class BookPage : MonoBehaviour {

    [SerializeField] private VRStandardAssets.Utils.VRInteractiveItem m_InteractiveItem;
    public GameObject pageToOpen;

    private void Awake()
    {
        // Awake fetches the item from this object, replacing any serialized reference, before
        // OnEnable subscribes to it.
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

    void openPage()
    {
        pageToOpen.SetActive(true);
        transform.parent.gameObject.SetActive(false);
    }
}
