/*
 * Makes a menu item react to clicks in one of two ways, chosen by the type string: it either
 * destroys its parent panel or opens the universal menu book.
 */
using UnityEngine;
using VRStandardAssets.Utils;

[RequireComponent(typeof(VRInteractiveItem))]
[RequireComponent(typeof(BoxCollider))]

public class MenuComponent : MonoBehaviour {
    public string type;
    [SerializeField] private VRInteractiveItem m_InteractiveItem;
    
    public GameObject panelToOpen;
    // Use this for initialization
    void Start () {
	
	}
	
	void OnEnable () {
        // Fetched here rather than in Start because OnEnable runs first and subscribes at once.
        m_InteractiveItem = GetComponent<VRInteractiveItem>();

        // Any other type value leaves the item with no click handler.
        if(type == "nextPanel") { m_InteractiveItem.OnClick += nextPanel; }
        if(type == "openPanel"){ m_InteractiveItem.OnClick += openPanel; }

	}

	void OnDisable () {
        if(type == "nextPanel") { m_InteractiveItem.OnClick -= nextPanel; }
        if(type == "openPanel"){ m_InteractiveItem.OnClick -= openPanel; }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void nextPanel ()
    {
        Destroy(transform.parent.gameObject);
    }

    void openPanel ()
    {
        FindObjectOfType<ShowUniversalMenu>().openBook();
    }
}
