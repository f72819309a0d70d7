/*
 * Moves the player from the overview position to the archer tower behind a camera fade.
 * SwitchPositions fades the main camera out over 0.3 seconds and subscribes fadeIn to the
 * fade-complete event. fadeIn acts only while GodMode is true: it places the player at towerPos,
 * sets ModeManager to Archery, hides the reticle, limits which interactive items respond, shows
 * the bow and hides the wave and dialog UI. It then clears GodMode, fades back in and
 * unsubscribes.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class SwitchPos : MonoBehaviour {
    [SerializeField]
    private VRInteractiveItem m_InteractiveItem;

    public bool GodMode;

    public Transform godPos;
    public Transform towerPos;
    public GameObject player;

    private ModeManager modeManager;

    public GameObject bowAndArrow;
    public GameObject UIStats;
    public GameObject UpgradingTag;
    public GameObject arrowUI;
    public GameObject arrowPointer;
    public GameObject arrow;
    public GameObject UIDialogs;
    public GameObject nextWave;
    public GameObject stageStart;


    ScoreManager scoreManager;

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    // Use this for initialization
    void Start () {
        // GodMode starts true whatever the inspector holds.
        GodMode = true;
        scoreManager = FindObjectOfType<ScoreManager>();
        player = GameObject.FindGameObjectWithTag("Player");
        modeManager = FindObjectOfType<ModeManager>();
    }
	
	// Update is called once per frame
	void Update () {
	}

    public void SwitchPositions()
    {
        print("switch called");
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<VRCameraFade>().SetFadeDuration(0.3f);
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<VRCameraFade>().FadeOut(true);
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<VRCameraFade>().OnFadeComplete += fadeIn;


    }

    void fadeIn()
    {
        
        if (GodMode)
        {
            player.transform.position = towerPos.position;
            modeManager.Archery = true;
            modeManager.Building = false;
            modeManager.Upgrading = false;

            GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Reticle>().Hide();

            VRInteractiveItem[] all = FindObjectsOfType<VRInteractiveItem>();
            foreach(VRInteractiveItem item in all)
            {
                // Only items named "Cube" or "archerTower", or tagged "alwaysActivated", stay
                // active; every other VRInteractiveItem in the scene is switched off.
                if(item.gameObject.name == "Cube" || item.gameObject.name == "archerTower" || item.gameObject.tag == "alwaysActivated")
                {
                    item.activated = true;
                }
                else
                {
                    item.activated = false;
                }
            }

            nextWave.SetActive(false);

            bowAndArrow.SetActive(true);
            UIDialogs.SetActive(false);

        }
        else
        {
            return;
        }
        GodMode = !GodMode;



        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<VRCameraFade>().FadeIn(true);
        // Unsubscribing keeps later fades from running this handler again.
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<VRCameraFade>().OnFadeComplete -= fadeIn;
    }
}
