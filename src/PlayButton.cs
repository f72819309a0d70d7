/*
 * Swaps the parent panel for panelToOpen when this item is clicked or hit by a collision. In the
 * menu scene, it also records the new panel as the MenuManager's current UI.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class PlayButton : MonoBehaviour {
    [SerializeField] private VRInteractiveItem m_InteractiveItem;
    public GameObject panelToOpen;

    void OnEnable()
    {
        // A null item skips subscription, which leaves collisions as the only trigger.
        if (m_InteractiveItem != null) {
            m_InteractiveItem.OnClick += hide;
        }
    }

    void OnDisable()
    {
        if (m_InteractiveItem != null) {
            m_InteractiveItem.OnClick -= hide;
        }
    }

    void hide()
    {
        transform.parent.gameObject.SetActive(false);
        panelToOpen.SetActive(true);

        if (SceneManagerHelper.ActiveSceneName == "menu") {
            FindObjectOfType<MenuManager>().currentUI = panelToOpen;
            }
    }

    // Use this for initialization
    void Start () {
	
	}

    void OnCollisionEnter(Collision col)
    {
        hide();
    }

    // Update is called once per frame
    void Update () {
	
	}
}
