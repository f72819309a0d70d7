using UnityEngine;

/// <summary>
/// Clicking this object chooses its tower prefab in the building manager.
/// </summary>
public class SelectTower : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}

    void OnMouseUp()
    {
        BuildingManager building = FindObjectOfType<BuildingManager>();
        building.SelectTowerType(towerType);
    }

	// Update is called once per frame
	void Update () {
		
	}

    public GameObject towerType;
}
