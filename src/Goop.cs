/*
 * Passes a scaled damage value to Enemy.GetGooped when this object's particles hit something
 * tagged Enemy; hits on the player or anything else do nothing.
 */
using UnityEngine;

public class Goop : MonoBehaviour {
    public float damage;

	// Use this for initialization
	void Start () {
        // Runs once at start, so an inspector value of 5 becomes 0.5 per particle collision.
        damage = damage / 10;
	}
	
    void OnParticleCollision (GameObject other)
    {
        Debug.Log("step in goop");
        if (other.tag == "Player")
        {
            return;
        }

        if (other.tag == "Enemy")
        {
            Debug.Log("ENEMY GOOPED!");
            other.GetComponent<Enemy>().GetGooped(damage);
        }
        else
        {
            return;
        }
    }
	// Update is called once per frame
	void Update () {

	}
}
