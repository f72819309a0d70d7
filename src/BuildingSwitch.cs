/*
 * Drives a switch that becomes available while ScoreManager.money is above 100, and that arrow
 * hits push or release. Pushing goes through BuildingManager.currentSwitch, so the previously
 * pushed switch is closed first and the manager tracks one pushed switch at a time.
 */
using UnityEngine;

public class BuildingSwitch : MonoBehaviour {

    /// <summary>
    /// The switch's first three children must be the activated, deactivated and pushed visuals, in
    /// this order.
    /// </summary>
    private int ACTIVATED = 0;
    private int DEACTIVATED = 1;
    private int PUSHED = 2;

    private GameObject switchActivated;
    private GameObject switchPushed;
    private GameObject switchDeactivated;

    private ScoreManager scoreManager;
    private BuildingManager buildingManager;

    public bool activated;
    private BuildingSwitch[] buildingSwitches;
    public bool pushed;

	// Use this for initialization
	void Start () {
        switchActivated = transform.GetChild(ACTIVATED).gameObject;
        switchDeactivated = transform.GetChild(DEACTIVATED).gameObject;
        switchPushed = transform.GetChild(PUSHED).gameObject;

        pushed = false;
        scoreManager = FindObjectOfType<ScoreManager>();
        buildingManager = FindObjectOfType<BuildingManager>();
        buildingSwitches = FindObjectsOfType<BuildingSwitch>();

    }
	
	// Update is called once per frame
	void Update () {
        // At exactly 100 money neither branch runs, so the switch keeps its current state.
        if (scoreManager.money > 100 && !activated)
        {
            activateSwitch();
        }
        if (scoreManager.money < 100 && activated)
        {
            deactivateSwitch();
        }
	}


    public void hitByArrow()
    {
        print("hit by arrow");
        // Hits are ignored outside a running game and while the switch is not activated. Otherwise
        // each hit toggles the pushed state.
        if (!scoreManager.gameInProgress) return;
        if (activated && !pushed)
        {
            pushSwitch();
        }
        else if (activated && pushed)
        {
            closePush();
        }
    }

    void activateSwitch()
    {
        switchActivated.SetActive(true);
        switchActivated.GetComponent<Animator>().SetTrigger("Activate");
        this.activated = true;

    }

    void deactivateSwitch()
    {
        switchActivated.SetActive(false);
        this.activated = false;
    }

    public void closePush()
    {
        print("close push");
        switchPushed.SetActive(false);
        this.pushed = false;
    }
    public void pushSwitch()
    {
        print("push swtich");
        // If this switch is already current, it is closed and then pushed again, replaying the
        // Push trigger.
        if (buildingManager.currentSwitch != null)
        {
            buildingManager.currentSwitch.closePush();
        }
        this.pushed = true;
        buildingManager.currentSwitch = this;
        switchPushed.SetActive(true);
        switchPushed.GetComponent<Animator>().SetTrigger("Push");
    }
}
