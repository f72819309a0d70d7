using UnityEngine;

public class UpgradeTower : MonoBehaviour
{   
	private ModeManager mm;
    public bool show;

    public UpgradeTower()
    {

    }

    // Start is called before the first frame update
    void Start()
    {
        mm = FindObjectOfType<ModeManager>();
        show = false;
        // Hides itself after Start, so Update runs only once something re-activates it;
        // mm.currentTower must be set by then.
        this.gameObject.SetActive(false);

    }

    // Update is called once per frame
    void Update()
    {
        //get names from upgrade prefabs
        string up1Type = mm.currentTower.GetComponent<Tower>().nextLevelPrefab1.GetComponent<Tower>().towerType;
        // Assumes the current tower has both next-level prefabs, each with a Tower. Children 1 and
        // 2 hold the labels, e.g. "Cannon  150g".
        string up2Type = mm.currentTower.GetComponent<Tower>().nextLevelPrefab2.GetComponent<Tower>().towerType;

        //get costs from upgrade prefabs
        string upCost1 = mm.currentTower.GetComponent<Tower>().nextLevelPrefab1.GetComponent<Tower>().cost.ToString();
        string upCost2 = mm.currentTower.GetComponent<Tower>().nextLevelPrefab2.GetComponent<Tower>().cost.ToString();

        //set text
        transform.GetChild(1).gameObject.GetComponent<TextMesh>().text = up1Type + "  " + upCost1 + "g";
        transform.GetChild(2).gameObject.GetComponent<TextMesh>().text = up2Type + "  " + upCost2 + "g";
        
    }
}
