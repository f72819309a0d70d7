/*
 * Plays grow and shrink animations as the VR pointer enters and leaves this item, using trigger
 * names set in the inspector.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class MenuAnimate : MonoBehaviour {
    [SerializeField] private VRInteractiveItem m_InteractiveItem;
    public string trigGrow;
    public string trigShrink;

    void OnEnable()
    {
        m_InteractiveItem.OnOver += grow;
        m_InteractiveItem.OnOut += shrink;
    }

    void OnDisable()
    {
        m_InteractiveItem.OnOver -= grow;
        m_InteractiveItem.OnOut -= shrink;
    }

    void grow ()
    {
        // The Animator is looked up on the parent, so this object must stay a child of the
        // animated menu element.
        transform.parent.gameObject.GetComponent<Animator>().SetTrigger(trigGrow);
    }
    void shrink()
    {
        transform.parent.gameObject.GetComponent<Animator>().SetTrigger(trigShrink);
    }
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
