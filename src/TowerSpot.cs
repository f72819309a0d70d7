/*
 * Turns an empty tower spot into a tower. createTower reads the type chosen in BuildingManager,
 * and if the ScoreManager holds enough money it charges the cost, spawns that prefab at the spot,
 * hands it the ModeManager, shows its range and destroys the spot. Start has to run first, since
 * it looks up the managers, the tutorial arrow and the rock height.
 */
using VRStandardAssets.Showcase;
using UnityEngine;
using UnityEngine.UI;

public class TowerSpot : MonoBehaviour {

    //TowerSpot component holder class
    public bool building = false;
    public float upgradeStart;
    public Transform mainCam;
    private GameObject DisplayTower;
    public GameObject TowerPrefab;
    private Vector3 ogPos;
    public GameObject towerRock;
    public GameObject buildingText;

    public ScoreManager scoreManager;
    public BuildingManager buildingManager;

    public GameObject upgradeUI;
    private float towerHeight;
    private ModeManager mm;
    private GameObject arrow;
    private Color dark_red;
    private Color dark_green;
    private Color red;
    private bool accelerationUp;
    private UpgradingUI towerUI;
    public GameObject glowObj;
    public GameObject buildingBox;
    public bool spawnedBox;
    
    // Use this for initialization
    void Start () {
        //This component of the tower spot is only relevant for Upgrading and Creating spots
        //Relevant: * building/selling stuff
        //          * Updating
        glowObj = GameObject.Find("gazingobject");
        mainCam = GameObject.FindGameObjectWithTag("MainCamera").transform;
        towerUI = FindObjectOfType<UpgradingUI>();
        dark_red = new Color(.330f, 0, 0, 1.000f);
        dark_green = new Color(0.019f, 0.286f, 0.019f);
        red = new Color(0.647f, 0f, 0f);
        scoreManager = FindObjectOfType<ScoreManager>();
        buildingManager = FindObjectOfType<BuildingManager>();
        mm = FindObjectOfType<ModeManager>();
        arrow = GameObject.Find("arrowPointerObj");
        towerHeight = towerRock.transform.lossyScale.y;
        accelerationUp = false;
        spawnedBox = false;
    }

    public void createTower()
    {
        Debug.Log("tower spot clicked");
        // With no type selected, the click does nothing.
        if(buildingManager.selectedTower != null)
        {
            building = false;
            //if we clicked and we have enough money, we create the tower, otherwise do nohting
            if (scoreManager.money >= buildingManager.selectedTower.GetComponent<Tower>().cost)
            {
                scoreManager.increaseMoney(-1*buildingManager.selectedTower.GetComponent<Tower>().cost);

                // The arrow is asked to skip the tutorial only while it has not yet recorded a
                // first tower.
                if (!arrow.GetComponent<ArrowPointer>().firstTowerBuilt)
                {
                    arrow.GetComponent<ArrowPointer>().skipTutorial();
                }

                var newTower = Instantiate(buildingManager.selectedTower, transform.position + new Vector3(0, 0, 0), Quaternion.identity);
                Tower towerScript = newTower.GetComponent<Tower>();
                // Assigned here so Mm is set before the new tower's Start runs, and Start then
                // looks it up again.
                towerScript.Mm = mm;
                mm.currentTower = newTower;
                mm.activateRange(newTower.transform, towerScript.range);
                // The spot removes itself once the tower has taken its place.
                Destroy(gameObject);
            }
            else
            {
                Debug.Log("NO MONEY");
            }

        }
        
    }
}
