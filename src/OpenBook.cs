/*
 * Opens the universal menu book when this VR item is clicked. Awake finds the menu and the
 * interactive item so that OnEnable, which runs after it, can subscribe.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class OpenBook : MonoBehaviour {
    [SerializeField] private VRInteractiveItem m_InteractiveItem;
    private ShowUniversalMenu uniMenu;

    private void Awake ()
    {
        uniMenu = FindObjectOfType<ShowUniversalMenu>();
        m_InteractiveItem = GetComponent<VRInteractiveItem>();
    }

    private void OnEnable()
    {
        m_InteractiveItem.OnClick += openBook;
    }

    private void OnDisable()
    {
        m_InteractiveItem.OnClick -= openBook;     
    }

    void openBook()
    {
        uniMenu.openBook();
    }
}
