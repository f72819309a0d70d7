/*
 * A collectible power-up that expires after lifeTime seconds. When activated, it either hands a
 * new arrow to whichever bow or crossbow exists or adds tower health. Activation also flags
 * PowerUpManager as powered up, spawns the onActivate effect and destroys the pickup.
 */
using UnityEngine;

public class PowerUp : MonoBehaviour {
    public GameObject onActivate;
    public GameObject newArrow; //if the power up does not grant a new arrow it will be null
    PowerUpManager powerUpManager;

    public float lifeTime = 7f;

    public void ActivatePowerUp()
    {
        powerUpManager = FindObjectOfType<PowerUpManager>();
        powerUpManager.poweredUp = true;

        Instantiate(onActivate, transform.position, Quaternion.identity);
        if (newArrow != null)
        {
            
            powerUpManager.currentArrow = newArrow;
            if (FindObjectOfType<BowController>()) {
                FindObjectOfType<BowController>().powerUp(newArrow); }
            else if (FindObjectOfType<CrossbowController>()) {
                FindObjectOfType<CrossbowController>().powerUp(newArrow);
            }
        }
        else { //means we want to give health to tower

            ScoreManager score = FindObjectOfType<ScoreManager>();
            score.towerHealth += 20f;

            // Copies the last child of the health bar as a new segment and shifts it -0.64 along
            // local x from the copied one, so each 20 health gained shows one more segment.
            GameObject life = Instantiate(score.healthBar.transform.GetChild(score.healthBar.transform.childCount -1).gameObject, score.healthBar.transform);
            life.transform.localPosition += new Vector3 (-0.64f,0,0);
        }

        Destroy(gameObject);

    }

    void Update()
    {
        lifeTime -= Time.deltaTime;

        if (lifeTime < 0f)
        {
            FindObjectOfType<ModeManager>().powerUpSpawned = false;
            Destroy(gameObject);
        }
        

    }


}
