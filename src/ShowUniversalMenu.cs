/*
 * Handles the headset's cancel button as a pause and quit control. Awake finds the input, reticle,
 * mode and weapon managers and subscribes pauseGame to VRInput's cancel-up event. In the menu
 * scene a press steps back through MenuManager dialogs or asks the platform to confirm quitting.
 * In a stage the first press pauses; while paused, a press closes the guide book or, with it shut,
 * opens the quit confirmation. unpauseGame undoes the pause, and Update keeps the bow hidden while
 * paused in archery mode.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using VRStandardAssets.Utils;
using UnityEngine.UI;

public class ShowUniversalMenu : MonoBehaviour {

    public VRInput vrinput;
    public float timePressed;
    public bool timeIncreased;
    public bool fakePress;

    public bool paused;

    public GameObject pausePanel;
    public GameObject book;
    public bool bookOpen;

    public GameObject BowAndArrow;

    Reticle ret;

    ModeManager mm;

    WeaponsManager weaponsManager;

    public GameObject visibleController;
    private OVRGearVrController gearController;

    void Awake()
    {
        vrinput = FindObjectOfType<VRInput>();
        ret = FindObjectOfType<Reticle>();
        mm = FindObjectOfType<ModeManager>();
        timeIncreased = false;
        paused = false;
        fakePress = false;
        timePressed = 0;
        bookOpen = false;
        weaponsManager = FindObjectOfType<WeaponsManager>();
        gearController = FindObjectOfType<OVRGearVrController>();
        vrinput.OnCancelUp += pauseGame;
    }

    public void pauseGame()
    {
        if (SceneManagerHelper.ActiveSceneName == "menu")
        {
            print("menu scene");
            MenuManager menuManager = FindObjectOfType<MenuManager>();
            //quit
            if (menuManager.currentUI == GameObject.Find("UI Dialogs").transform.GetChild(0).gameObject)
            {

                // Quit is offered only while the current dialog is the first child of "UI
                // Dialogs"; any other dialog goes back one step.
                Debug.Log("[PlatformUI-ConfirmQuit] Showing @ " + Time.time);
                OVRManager.PlatformUIConfirmQuit();
            }
            else
            {
                menuManager.goBackUI();
            }
            return;
        }

        if (paused && bookOpen)
        {
            closeBook();
        }
        else if (paused && !bookOpen)
        {
            weaponsManager.weaponPrefabs[weaponsManager.currentIndex].SetActive(false);
            Debug.Log("[PlatformUI-ConfirmQuit] Showing @ " + Time.time);
            OVRManager.PlatformUIConfirmQuit();
        }
        else {
            // Zero timeScale stops anything driven by scaled time while the pause panel shows.
            Time.timeScale = 0;
            pausePanel.SetActive(true);
            paused = true;
            weaponsManager.weaponPrefabs[weaponsManager.currentIndex].SetActive(false);
            visibleController.SetActive(true);
            // The reticle gives gaze pointing only when no Gear VR controller is connected and
            // active.
            if (!gearController.getConnectedAndActive())
            {
                ret.Show();
            }
        }
    }

    //NOTE, THIS IS A FORM OF RESUME
    public void unpauseGame()
    {
        paused = false;
        Time.timeScale = 1;
        pausePanel.SetActive(false);
        // Weapon and hidden reticle are restored only in Archery mode.
        if(mm.Archery)
        {
            weaponsManager.weaponPrefabs[weaponsManager.currentIndex].SetActive(true);
            ret.Hide();
        }
        visibleController.SetActive(false);
    }

    public void openBook()
    {
        // Sets paused without touching timeScale; closeBook leaves paused set, so the next cancel
        // press reaches the quit prompt rather than resuming.
        paused = true;
        bookOpen = true;
        book.SetActive(true);
    }

    public void closeBook()
    {
        book.SetActive(false);
        bookOpen = false;
    }

    void Update()
    {
        if (timeIncreased)
        {
            // Unscaled time keeps this timer running at timeScale 0; it resets after 0.75 seconds.
            timePressed += Time.unscaledDeltaTime;
            if(timePressed >= 0.75f)
            {
                Debug.Log("GLOBAL MENU");
                timePressed = 0;
                timeIncreased = false;
            }
        }

        // Repeated every frame while paused, so the bow stays hidden.
        if (paused && mm.Archery)
        {
            BowAndArrow.SetActive(false);
            ret.Show();
        }
    }
}
