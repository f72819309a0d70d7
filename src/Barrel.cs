/*
 * An explosive barrel. Explode, called when an arrow hits it, damages each Enemy on a collider
 * within radius, then hides the barrel and removes it.
 */
using UnityEngine;

public class Barrel : MonoBehaviour {

    public GameObject explosion;
    public float radius;
    public float damage;
    public float power;
    public AudioClip explodingNoise;

    public void Explode()
    {
        // Outside a running game the barrel does nothing and stays intact.
        if (FindObjectOfType<ScoreManager>().gameInProgress == false)
            return;

        Instantiate(explosion, transform.position, Quaternion.Euler(-90, 0, 0));
        GetComponent<AudioSource>().Play();
        Collider[] colliders = Physics.OverlapSphere(transform.position, radius);
        foreach (Collider hit in colliders)
        {
            Enemy enemy = hit.GetComponent<Enemy>();
            if (enemy != null)
            {
                Rigidbody rb = hit.GetComponent<Rigidbody>();
                if (rb != null)
                {
                }
                Debug.Log("Enemy in radius");
                enemy.GetHit(damage);
            }
        }
        // The barrel is hidden and its collider disabled at once, but the object lasts two more
        // seconds, leaving its AudioSource time to play.
        transform.GetChild(0).GetComponent<Renderer>().enabled = false;
        GetComponent<BoxCollider>().enabled = false;
        Destroy(gameObject, 2);
    }
}
