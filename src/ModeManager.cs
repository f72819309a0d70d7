/*
 * Holds shared mode flags and scene references that other scripts read and write, such as the
 * tower being upgraded and whether a power-up is spawned. It also shows a range marker over a
 * tower for seven seconds and resets the building timer.
 */
using UnityEngine;
using VRStandardAssets.Utils;
using System.Collections;

public class ModeManager : MonoBehaviour {
    
    //viewing config
    public bool Archery;
    public bool Building;
    public bool Upgrading;
    public bool ShowingUI;
    public bool powerUpSpawned;
    
    //Outfit
    public GameObject currentTower;
    public GameObject ShowRange;

    //Time Left
    public float buildingTime;
    [SerializeField]
    private float buildingTimeLeft;
    //Enemy Spawns
    public Transform enemySpawner;
    public GameObject BuildingTimeText;
    //Autotargeting
    private ArrowPointer aPtr;

    //OVR Controller
    public OVRGearVrController gearController;
    ShowUniversalMenu showUniversalMenu;

    private ScoreManager scoreManager;

    void Start() {
        ResetBuildTime();
        aPtr = FindObjectOfType<ArrowPointer>();
        showUniversalMenu = FindObjectOfType<ShowUniversalMenu>();
        scoreManager = FindObjectOfType<ScoreManager>();
    }

    public void activateRange(Transform position, float range)
    {
        ShowRange.SetActive(true);
        ShowRange.transform.position = position.position + new Vector3(0f, 0.3f, 0f);
        // Both horizontal axes are scaled to a tenth of the range, so a range of 20 gives a 2 by 2
        // footprint, kept flat at 0.1 high.
        ShowRange.transform.localScale = new Vector3(range / 10, 0.1f, range / 10);

        StartCoroutine(deactivateRange());
    }

    IEnumerator deactivateRange()
    {
        yield return new WaitForSeconds(7f);
        ShowRange.SetActive(false);
    }

    public void ResetBuildTime()
    {
        buildingTimeLeft = buildingTime;
    }
}
