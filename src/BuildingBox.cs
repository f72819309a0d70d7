using UnityEngine;

public class BuildingBox : MonoBehaviour {

    public TowerSpot towerSpot;

	// Use this for initialization
	void Start () {
	
	}

    /// <summary>
    /// Single use: builds the tower at the linked spot and then removes this box.
    /// </summary>
    public void buildTower()
    {
        towerSpot.createTower();
        Destroy(gameObject);
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
