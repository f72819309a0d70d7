/*
 * Drives the floating build and upgrade menu. setUp places and turns the menu at a chosen spot and
 * loads one child list of listOfItems, changeObject steps through that list's children on left or
 * right input, and chooseObject acts on the item shown. A list child's name is used as the
 * headline text and, in the tower lists, as the key into towerPrefabs. The prefab it finds is
 * handed to the BuildingManager, so its cost can be shown and checked against the player's money.
 * Start must run before setUp or changeObject, since it builds the dictionary and caches the scene
 * managers.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradingUI : MonoBehaviour
{
    Transform MainCam;

	public GameObject currentSelection; //current selected tower
	public TextMesh headline;//text
	GameObject display;//the menu display
	public GameObject[] arrowUpgrades;//possible arrow upgrades
	public GameObject[] firstTowers;//possible starting towers
	/// <summary>
	/// Filled in Start with the keys "Rock", "Goop" and "Cannon". Children of the FirstTowers and
	/// RockUpgrades lists must carry one of these names, or the lookup throws KeyNotFoundException.
	/// </summary>
	public Dictionary<string,GameObject> towerPrefabs;
	ModeManager mm;
	Vector2 touchpadPos;//touchpad on gearvr
	/// <summary>
	/// Sibling index of currentSelection within currentListObj, kept between 0 and childCount-1 by
	/// the wraparound in changeObject.
	/// </summary>
	int currentSelectionIndex;//index of the current item that is selected from the list

	public GameObject listOfItems;//list of towers that the user can build when first building a tower
	BuildingManager bm;
	public string currentList; //holds the current list that is selected
	GameObject currentListObj;
	public GameObject rockPrefab;
	public GameObject cannonPrefab;
	public GameObject goopPrefab;

	public GameObject selectedElement;

	ScoreManager scoreManager;
	private Color ogColor;
	

	// Start is called before the first frame update
	void Start()
	{
		towerPrefabs = new Dictionary<string ,GameObject>();
        MainCam = GameObject.FindGameObjectWithTag("MainCamera").transform;
		display = transform.GetChild (0).gameObject;
		mm = FindObjectOfType<ModeManager>();
		// The first step counts from where the inspector-assigned selection sits among its
		// siblings.
		currentSelectionIndex = currentSelection.transform.GetSiblingIndex();
		bm = FindObjectOfType<BuildingManager>();
		currentList  = "FirstTowers";
		currentListObj =  listOfItems.transform.Find(currentList).gameObject;
		scoreManager = FindObjectOfType<ScoreManager>();
		ogColor = headline.color;

		towerPrefabs.Add("Rock",rockPrefab);
		towerPrefabs.Add("Goop",goopPrefab);
		towerPrefabs.Add("Cannon",cannonPrefab);


	}

	// Update is called once per frame
	void Update()
	{
		if (mm.ShowingUI)//when showing the menu UI
		{
			touchpadPos = OVRInput.Get(OVRInput.Axis2D.PrimaryTouchpad, OVRInput.Controller.Active);
			// A click alone does nothing: at the moment of the press, the touchpad x or the
			// Horizontal axis must also be past 0.5 one way or the other.
			if (Input.GetMouseButtonDown(0))
			{
				if (touchpadPos.x > 0.5f  || Input.GetAxis("Horizontal") > 0.5f)
				{
					changeObject(true);
				}
				if (touchpadPos.x < -0.5f || Input.GetAxis("Horizontal") < -0.5f)
				{
					changeObject(false);
				}
                
			}
			
			if (mm.gearController.getConnected())
			{
				
				
			}
		}
	}

	/// <summary>
	/// Wraps at both ends. With 3 children, stepping right from index 2 goes to 0, and stepping
	/// left from 0 goes to 2. The old item is then hidden, the new one shown, and the headline
	/// rewritten from its name.
	/// </summary>
	public void changeObject(bool right){
		// Clears any red "No gold!" colour left by an earlier step before the new item is checked.
		headline.color = ogColor;
		display.SetActive(true);
		if (right)
		{
			currentSelectionIndex+=1;
			if (currentSelectionIndex > currentListObj.transform.childCount-1)
			{
				currentSelectionIndex = 0;
			}
		}

		if (right == false)
		{
			currentSelectionIndex-=1;
			if (currentSelectionIndex < 0)
			{
				currentSelectionIndex = currentListObj.transform.childCount-1;
			}
		}

		currentSelection.SetActive(false);
		currentSelection = currentListObj.transform.GetChild(currentSelectionIndex).gameObject;
		currentSelection.SetActive(true);
		headline.text = currentSelection.name;



		// The Goop and Cannon upgrade lists have no next level, so the item is hidden again and
		// the headline replaced.
		if (currentList == "GoopUpgrades" || currentList == "CannonUpgrades")
		{
			 currentSelection.SetActive(false);
			headline.text = "Max level!";
		}

		// Selecting the prefab here sets the bm.selectedTower that chooseObject passes on when
		// upgrading.
		if (currentList == "FirstTowers" || currentList == "RockUpgrades")
		{
			
			bm.SelectTowerType(towerPrefabs[currentSelection.name]);
			headline.text = currentSelection.name + " " + bm.selectedTower.GetComponent<Tower>().cost +"g";

			// With 80 money and a cost of 100, the headline turns red and reads "No gold!". Money
			// equal to the cost is enough.
			if (scoreManager.money < bm.selectedTower.GetComponent<Tower>().cost)
			{
				headline.color = new Color(165f/255f,0,0);
				headline.text = "No gold!";

			}
		}


	}

	/// <summary>
	/// Only the FirstTowers and RockUpgrades lists do anything here. selectedElement, set by setUp,
	/// must carry a TowerSpot or a Tower respectively.
	/// </summary>
	public void chooseObject(){ //used to place user selection on game board
	
		if (currentList == "FirstTowers")
		{
			selectedElement.GetComponent<TowerSpot>().createTower();
		}

		if (currentList == "RockUpgrades")
		{												//selected Tower prefab
			print("upgradin?");
			selectedElement.GetComponent<Tower>().upgradeTower(bm.selectedTower);
		}

	
		


	}

	public void hide(){
		display.SetActive(false);
	}
	public void show(){
		display.SetActive(true);
	}

	public void setUp(Vector3 newPos,string type,GameObject element){
		selectedElement = element;
		
		display.SetActive(true);
		// Restarts the towerUI animation near its first frame before the PopUp trigger, so the
		// pop-in plays each time the menu opens.
		display.GetComponent<Animator>().Play("towerUI", 0, 0.001f);
		display.GetComponent<Animator>().SetTrigger("PopUp");
		headline.color = ogColor;
		
		// The arrows are shown by default and hidden again only for the FirstTowers list.
		display.transform.Find("R").gameObject.SetActive(true);
		display.transform.Find("L").gameObject.SetActive(true);
		transform.position = newPos + new Vector3(0,0,0);

		if (type == "FirstTowers")
		{
			transform.localScale = new Vector3(1,1,1);
			// Offsets depend on the list: 4.5 below the spot for first towers, 1 above for tower
			// upgrades, and 0.5 below at 0.17 scale for arrow upgrades.
			transform.position = newPos + new Vector3(0,-4.5f,0);
			currentList = type;
			 display.transform.Find("R").gameObject.SetActive(false);
			display.transform.Find("L").gameObject.SetActive(false);
		}
		if (type == "RockUpgrades" || type == "CannonUpgrades" || type == "GoopUpgrades")
		{
			transform.localScale = new Vector3(1,1,1);
			transform.position = newPos + new Vector3(0,1f,0);
			currentList = type;
			
		}
		// Arrow upgrades restart at the list's first child but select no prefab and check no cost.
		if (type == "ArrowUpgrades")
		{
			transform.localScale = new Vector3(0.17f,0.17f,0.17f);
			transform.position = newPos + new Vector3(0,-0.5f,0);
			currentList = type; 
			
			currentSelection.SetActive(false);
			currentListObj =  listOfItems.transform.Find(currentList).gameObject;
			currentSelection = currentListObj.transform.GetChild(0).gameObject; 
			currentSelectionIndex = 0;
			currentSelection.SetActive(true);
			headline.text = currentSelection.name;
		}

		// Always restarts at the list's first child, so reopening the menu does not keep the
		// previous position.
		if (currentList == "FirstTowers" || currentList == "RockUpgrades")
		{
			currentSelection.SetActive(false);
			currentListObj =  listOfItems.transform.Find(currentList).gameObject;
			currentSelection = currentListObj.transform.GetChild(0).gameObject;
			currentSelectionIndex = 0;
			currentSelection.SetActive(true);
			headline.text = currentSelection.name;
			bm.SelectTowerType(towerPrefabs[currentSelection.name]);
			headline.text = currentSelection.name + " " + bm.selectedTower.GetComponent<Tower>().cost +"g";

			if (scoreManager.money < bm.selectedTower.GetComponent<Tower>().cost)
			{
				headline.color = new Color(165f/255f,0,0);
				headline.text = "No gold!";

			}
		}

		if (type == "GoopUpgrades" || type == "CannonUpgrades")
		{
			 currentSelection.SetActive(false);
			headline.text = "Max level!";
		}
		
		//to look at the user
		transform.LookAt(new Vector3(MainCam.position.x, transform.position.y, MainCam.position.z));

		
	}
}
