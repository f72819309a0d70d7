/*
 * Colours a TextMesh option as the VR gaze or pointer moves over and off it. When the click is
 * released, it asks the current tower to build the chosen upgrade. Start looks up the arrow
 * pointer object and the ModeManager, and upgradeTower reads both, so it depends on Start having
 * run. The first upgrade also ends the tutorial: it hides the arrow, shows the closing text and
 * records the arrow's height.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class HighlightHover : MonoBehaviour {
    [SerializeField] private VRInteractiveItem m_InteractiveItem;

    void OnEnable()
    {
        m_InteractiveItem.OnOver += highlight;
        m_InteractiveItem.OnOut += unhighlight;
        m_InteractiveItem.OnUp += upgradeTower; 
    }

    void OnDisable()
    {
        m_InteractiveItem.OnOver -= highlight;
        m_InteractiveItem.OnOut -= unhighlight;
        m_InteractiveItem.OnUp -= upgradeTower;
    }

    private ModeManager mm;
    /// <summary>
    /// Passed unchanged to Tower.buildTower as the upgrade option this text stands for.
    /// </summary>
    public int choice;

    private void upgradeTower ()
    {
        GetComponent<TextMesh>().color = new Color(0.33f, 0f, 0f);
        // Only the first upgrade enters this branch, because the branch sets upgradedFirstTower
        // itself.
        if (!arrowPtr.GetComponent<ArrowPointer>().upgradedFirstTower) 
        { //this code is called when u upgrade either the top or bottom tower for the first time
           
            arrowPtr.GetComponent<ArrowPointer>().upgradedFirstTower = true;
            arrowPtr.GetComponent<Renderer>().enabled = false;
            arrowPtr.GetComponent<ArrowPointer>().UIText.SetActive(true);
            arrowPtr.GetComponent<ArrowPointer>().UIText.transform.GetChild(0).gameObject.GetComponent<TextMesh>().text = "You've got the basics down! \n Good luck Watcher! \n Tap to begin";
            arrowPtr.GetComponent<ArrowPointer>().finishedTutorial = true;
            arrowPtr.GetComponent<ArrowPointer>().ogY = arrowPtr.transform.position.y;
        }
        mm.currentTower.GetComponent <Tower>().buildTower(choice);
    }

    void highlight()
    {
        GetComponent<TextMesh>().color = new Color(0.019f, 0.286f, 0.019f);

    }
    void unhighlight()
    {
        GetComponent<TextMesh>().color = new Color(0.33f, 0f, 0f);

    }

    public GameObject arrowPtr;
    // Use this for initialization
    void Start () {
        arrowPtr = GameObject.Find("arrowPointerObj");
        mm = FindObjectOfType<ModeManager>();
    }

    // Update is called once per frame
    void Update () {

	}
}
