/*
 * Times an active power-up. While poweredUp is set, it counts powerUpCDLeft down each frame and
 * shows the remaining whole seconds. Once the count drops below zero, it hides the timer, restores
 * the full duration and clears ModeManager's spawned flag.
 */
using UnityEngine;

public class PowerUpManager : MonoBehaviour {

    public GameObject fire_arrow;
    public GameObject ice_arrow;
    public float powerUpCD = 20f;
    public GameObject currentArrow;
    public GameObject powerUpTimer;
    public float powerUpCDLeft;
    public bool poweredUp;

    ModeManager modeManager;

	// Use this for initialization
	void Start () {
        modeManager = FindObjectOfType<ModeManager>();
        powerUpCDLeft = powerUpCD;
    }
	
	// Update is called once per frame
	void Update () {
		if (poweredUp)
        {
            powerUpTimer.SetActive(true);
            powerUpCDLeft -= Time.deltaTime;

            // Ceil rounds up, so 19.2 seconds left shows as 20.
            powerUpTimer.transform.GetChild(0).GetChild(0).gameObject.GetComponent<TextMesh>().text = string.Empty + Mathf.Ceil(powerUpCDLeft);
            if (powerUpCDLeft < 0f)
            {
                powerUpTimer.SetActive(false);
                powerUpCDLeft = powerUpCD;
                poweredUp = false;
                Debug.Log("power up over");
                modeManager.powerUpSpawned = false;

            }
        }

	}
}
