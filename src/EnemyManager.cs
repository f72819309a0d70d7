/*
 * Holds the list of live enemies: each Enemy adds itself in Start and removes itself in Die, and
 * EnemySpawner reads the count to tell when a batch is finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class EnemyManager : MonoBehaviour {
	[SerializeField]
	private ArrayList enemies;

	public Transform finalSpots;

	// Use this for initialization
	void Start () {
		enemies = new ArrayList ();
	}

	public void addEnemy (Enemy e) {
		enemies.Add(e);
		Debug.Log (enemies.Count);
	}

	public void removeEnemy (Enemy e) {
		enemies.Remove(e);
	}

	public void clearEnemies () {
		enemies.Clear ();
	}

	public ArrayList getEnemies () {
		return enemies;
	}

	public int getEnemyCount () {
		return enemies.Count;
	}
		

	// Update is called once per frame
	void Update () {
		
	}
}
