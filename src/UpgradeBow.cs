using UnityEngine;
using VRStandardAssets.Utils;

public class UpgradeBow : MonoBehaviour
{
	[SerializeField] private VRInteractiveItem m_InteractiveItem;

	public GameObject bowUpgradeUI;
	public GameObject bowAndArrow;

	public int upgradeCost;

	ScoreManager sm;
	private Color ogColor;

	private void OnEnable()
    {
		m_InteractiveItem.OnOver += showUpgradeBow;             //show cost when over.
		m_InteractiveItem.OnOut += hideUpgradeBow;				//hide cost when not.
		m_InteractiveItem.OnClick += upgradeBow;                 //upgrade when you click the bow.
    }

	private void OnDisable()
    {
		m_InteractiveItem.OnOver -= showUpgradeBow;             //show cost when over.
		m_InteractiveItem.OnOut -= hideUpgradeBow;				//hide cost when not.
		m_InteractiveItem.OnClick -= upgradeBow;                 //upgrade when you click the bow.
    }

	public void upgradeBow(){
		// Needs strictly more gold than upgradeCost, so exactly the cost is refused. Each
		// successful click adds 20 damage again.
		if(sm.money > upgradeCost){
		bowAndArrow.GetComponent<BowController>().damage +=  20f;
		FindObjectOfType<ScoreManager>().money -= upgradeCost;

		bowUpgradeUI.transform.GetChild(0).GetComponent<TextMesh>().color = new Color(0,(165f/255f),0);
		}
		else{

				  bowUpgradeUI.transform.GetChild(0).GetComponent<TextMesh>().text = "Not enough gold!";
				  bowUpgradeUI.transform.GetChild(0).GetComponent<TextMesh>().color = new Color((165f/255f),0,0);


		}
		
	}

	public void showUpgradeBow (){
	
		bowUpgradeUI.SetActive(true);

		// This text is fixed at +20 damage and -100g; it reads neither upgradeCost nor the step in
		// upgradeBow, so keep them in step.
		bowUpgradeUI.transform.GetChild(0).GetComponent<TextMesh>().text = "Click the bow to upgrade \n its damage!(+20 damage) \n (-100g)";
		

		
    }

	public void hideUpgradeBow (){
		
		bowUpgradeUI.SetActive(false);

		// Restores the colour saved in Start, undoing the green or red from upgradeBow.
		bowUpgradeUI.transform.GetChild(0).GetComponent<TextMesh>().color = ogColor;

        
    }

    // Start is called before the first frame update
    void Start()
    {
		sm = FindObjectOfType<ScoreManager>();
		// Captured before any hover or click recolours the text.
		ogColor = bowUpgradeUI.transform.GetChild(0).GetComponent<TextMesh>().color;

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
