/*
 * Drives one option in the build menu. While enabled, it shows the option's cost, greys the option
 * out and turns off its collider when the player cannot pay, and after five seconds closes the
 * menu through the BuildingSwitch three parents up. hitTowerTarget selects this option's prefab in
 * BuildingManager and asks the TowerSpot to build it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TowerTarget : MonoBehaviour {

    public TowerSpot towerSpot;
    public GameObject towerToBuild;

    private BuildingManager buildingManager;
    private ScoreManager scoreManager;

    //attributes for time limit for building towers
    private float TIME_LIMIT = 5f;
    private float timeLimitCD;

    //animation attributes
    TextMesh Headline;
    BoxCollider boxCollider;

    void OnEnable()
    {
        print("enabled");
        // Each enable restarts the five-second limit and refreshes the cost label.
        timeLimitCD = TIME_LIMIT;
        scoreManager = FindObjectOfType<ScoreManager>();
        buildingManager = FindObjectOfType<BuildingManager>();
        transform.FindChild("Headline").GetComponent<TextMesh>().text = towerToBuild.GetComponent<Tower>().cost + "g";
        Headline = transform.FindChild("Headline").GetComponent<TextMesh>();
        boxCollider = GetComponent<BoxCollider>();
    }

    private IEnumerator WaitAndDeactivate(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        this.transform.parent.parent.parent.gameObject.GetComponent<BuildingSwitch>().closePush();
        yield return null;
    }

  

    public void hitTowerTarget()
    {
        buildingManager.SelectTowerType(towerToBuild);
        // createTower checks the money again and does nothing if the type cannot be afforded.
        towerSpot.createTower();
    }

    // Update is called once per frame
    void Update () {
        //timeLimit
        timeLimitCD -= Time.deltaTime;
        // After the limit passes, closePush is called on every later frame for as long as this
        // object stays enabled.
        if (timeLimitCD < 0)
        {
            transform.parent.parent.parent.gameObject.GetComponent<BuildingSwitch>().closePush();
        }

        // Checked every frame, so the option unlocks as soon as money reaches the cost.
        if (scoreManager.money < towerToBuild.GetComponent<Tower>().cost)
        {
            Headline.color = new Color(1, .2f, .2f);
            transform.FindChild("gray").gameObject.SetActive(true);
            boxCollider.enabled = false;
        } else
        {
            Headline.text = towerToBuild.GetComponent<Tower>().cost + "g";
            Headline.color = new Color(.6f, 1f, .4f);
            transform.FindChild("gray").gameObject.SetActive(false);
            boxCollider.enabled = true;
        }
	}
}
