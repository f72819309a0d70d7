/*
 * Floating power-up that bobs up and down and, when activated, kills every enemy in exchange for
 * its gold cost.
 */
using UnityEngine;

public class ThunderCloud : MonoBehaviour {

    ScoreManager scoreManager;

    public int cost;

    float ogY;

    // Use this for initialization
    void Start () {
        scoreManager = FindObjectOfType<ScoreManager>();

        ogY = transform.position.y;
    }
	
	// Update is called once per frame
	void Update () {
        // PingPong over 3 moves it from ogY to ogY+3 and back, one way every 3 seconds.
        float pingPong = Mathf.PingPong(Time.time, 3);
        transform.position = new Vector3(transform.position.x, ogY + pingPong, transform.position.z);
	}

    public void ActivateThunder()
    {
        Enemy[] enemies = FindObjectsOfType<Enemy>();
        // With no enemies it returns before charging; the negative gain does not count toward
        // earned gold.
        if(enemies.Length == 0)
        {
            return;
        }
        scoreManager.increaseMoney(-1 * cost);
        foreach (Enemy enemy in enemies)
        {
            enemy.getShockedAndDie();
        }
        GetComponent<AudioSource>().Play();
    }
}
