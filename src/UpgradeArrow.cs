/*
 * Swaps the bow's arrow prefab when this item is gaze-clicked. The handler is attached while the
 * item is enabled and detached when it is disabled. A matching arrowType picks the fire or ice
 * prefab and sets the headline of the UpgradingUI found in the scene.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class UpgradeArrow : MonoBehaviour
{
    [SerializeField] private VRInteractiveItem m_InteractiveItem;

    public string arrowType;
    public BowController bowController;
    public GameObject fireArrow;
    public GameObject iceArrow;



    private void OnEnable()
    {
        m_InteractiveItem.OnClick += upgradeArrow;
    }

    private void OnDisable()
    {
        m_InteractiveItem.OnClick -= upgradeArrow;
    }

    // Start is called before the first frame update
    void Start()
    {
      
    }

    // Update is called once per frame
    void Update()
    {
       
    }

    void upgradeArrow(){
        // Only "fire" and "ice" match, so any other arrowType makes a click do nothing.
        if (arrowType == "fire"){
            bowController.normalArrow = fireArrow;
            FindObjectOfType<UpgradingUI>().headline.text = "Purchased!";

        }

         if (arrowType == "ice"){
            bowController.normalArrow = iceArrow;
           FindObjectOfType<UpgradingUI>().headline.text = "Purchased!";
        }

    }
}
