/*
 * Picks which tower prefab is to be built, either through SelectTowerType or at random once
 * cooldownLeft drops below zero. It also stores the BuildingSwitch that BuildingSwitch.pushSwitch
 * marks as current.
 */
using UnityEngine;
using System;

public class BuildingManager : MonoBehaviour {
    public GameObject selectedTower;
    public float baseCooldown;
    private float cooldown;
    private float cooldownLeft;
    public GameObject[] towerPrefabs;
    private int currentTowerSpot;

    public BuildingSwitch currentSwitch;

	// Use this for initialization
	void Start () {
        Debug.Log("START");
        cooldown = baseCooldown;
        cooldownLeft = cooldown;
        currentTowerSpot = 0;
        currentSwitch = null;
	}
	
	// Update is called once per frame
	void Update () {
	    if (cooldownLeft<0)
        {
            selectedTower = towerPrefabs[UnityEngine.Random.Range(0, towerPrefabs.Length)];
            // Cooldown drifts by a random amount from -5 to 5 on each pick, so 20 may become 23.4.
            cooldown += UnityEngine.Random.Range(-5f, 5f);
            cooldownLeft = cooldown;
            TowerSpot[] objects = FindObjectsOfType<TowerSpot>();
            // Needs at least one TowerSpot in the scene. Integer Random.Range excludes its upper
            // bound, so the new index stays within the array.
            if (!objects[currentTowerSpot].spawnedBox)
            {
                currentTowerSpot = UnityEngine.Random.Range(0, objects.Length);
            }       
        }

    }

    public void SelectTowerType(GameObject prefab)
    {
        print("changed");
        selectedTower = prefab;
    }
}
