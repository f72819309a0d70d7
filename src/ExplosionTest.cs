using UnityEngine;

/// <summary>
/// Pushes its rigidbody once on start with force 20 and radius 20.
/// </summary>
public class ExplosionTest : MonoBehaviour {
	// Use this for initialization
	void Start () {
		GetComponent<Rigidbody> ().AddExplosionForce (20, transform.position, 20);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
