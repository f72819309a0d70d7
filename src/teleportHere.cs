/*
 * Lets the player gaze at an interactive item to show a teleport prompt, then click to teleport
 * between the building and archery modes. Hovering shows the prompt and hiding it restores the
 * pointer hints; nothing happens until ArrowPointer reports that the first tower is built. A click
 * fades the camera out, and fadeIn runs once the fade completes. From building mode, clicking the
 * archerTower item moves the player onto the tower and turns on archery. In archery mode, clicking
 * the Cube item sends the player back to building. ModeManager's Building, Archery and Upgrading
 * flags select which branch runs.
 */
using VRStandardAssets.Utils;
using UnityEngine;
using UnityEngine.UI;

public class teleportHere : MonoBehaviour
{
    [SerializeField] private VRInteractiveItem m_InteractiveItem;
    public GameObject gameManager, bowAndArrow, tpHereText, arrowPointer, highlightBox;
    public ModeManager modeManager;





    void OnEnable()
    {
        // Handlers are added on enable and removed on disable, so a re-enabled object does not
        // subscribe twice.
        m_InteractiveItem.OnClick += tpHere;
        m_InteractiveItem.OnOver += showPrompt;
        m_InteractiveItem.OnOut += hidePrompt;
       
        modeManager = gameManager.GetComponent<ModeManager>();
    }

    private void OnDisable()
    {
        m_InteractiveItem.OnClick -= tpHere;
        m_InteractiveItem.OnOver -= showPrompt;
        m_InteractiveItem.OnOut -= hidePrompt;
    }

    void start()
    {

    }

    void showPrompt()
    {

        if (arrowPointer.GetComponent<ArrowPointer>().firstTowerBuilt == false)
        {
            return;
        }

        // The teleport text appears only over archerTower, outside archery and upgrading, and
        // while the pointer is not aimed at a tower.
        if(m_InteractiveItem.name == "archerTower" && !modeManager.Archery && !modeManager.Upgrading && !(arrowPointer.GetComponent<ArrowPointer>().pointingToTower == true))
        {
            GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Reticle>().Show();
            highlightBox.SetActive(true);
            tpHereText.SetActive(true);
            tpHereText.transform.GetChild(0).GetComponent<TextMesh>().text = "TAP TO TELEPORT HERE!";
            // Places the prompt 10 units up and 2 units forward of this item, turned toward the
            // camera.
            tpHereText.transform.position = transform.position + new Vector3(0, 10, 2);
            tpHereText.transform.LookAt(GameObject.FindWithTag("MainCamera").transform);
        }

        // While in archery mode, hovering over any item swaps the bow for the reticle; hidePrompt
        // brings the bow back.
        if (modeManager.Archery)
        {
            GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Reticle>().Show();
            highlightBox.SetActive(true);
            bowAndArrow.SetActive(false);
        }
    }

    void hidePrompt()
    {
        if (arrowPointer.GetComponent<ArrowPointer>().firstTowerBuilt == false)
        {
            return;
        }

        // Brings back the pointer arrow and its text if they were guiding the player to a tower or
        // wall.
        if (arrowPointer.GetComponent<ArrowPointer>().pointingToTower || arrowPointer.GetComponent<ArrowPointer>().pointingToWall)
        {
            arrowPointer.GetComponent<Renderer>().enabled = true;
            arrowPointer.GetComponent<ArrowPointer>().UIText.SetActive(true);
        }

        highlightBox.SetActive(false);
        tpHereText.SetActive(false);
        // Resets the prompt to face 180 degrees on y, undoing the LookAt from showPrompt.
        tpHereText.transform.rotation = Quaternion.Euler(new Vector3(0f, 180, 0f));

        if (gameManager.GetComponent<ModeManager>().Archery)
        {
            bowAndArrow.SetActive(true);
        }
    }

    void tpHere()
    {
		Debug.Log("clicked");
        if (arrowPointer.GetComponent<ArrowPointer>().firstTowerBuilt == false)
        {
            return;
        }

        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<VRCameraFade>().SetFadeDuration(0.5f);
        highlightBox.SetActive(false);
        tpHereText.SetActive(false);
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<VRCameraFade>().FadeOut(true);
        // fadeIn removes itself at its end, so each fade-out triggers exactly one teleport step.
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<VRCameraFade>().OnFadeComplete += fadeIn;
    }

    

    void fadeIn()
    {
        //entering archery mode: move onto the tower
        if (gameManager.GetComponent<ModeManager>().Building && m_InteractiveItem.name == "archerTower")
        {
            // Clears the first-tower hint and shows the arrow instructions in its place.
            if (arrowPointer.GetComponent<ArrowPointer>().pointingToTower)
            {
                arrowPointer.GetComponent<ArrowPointer>().pointingToTower = false;
                arrowPointer.GetComponent<Renderer>().enabled = false;
                arrowPointer.GetComponent<ArrowPointer>().UIText.SetActive(false);
                arrowPointer.GetComponent<ArrowPointer>().UIText.transform.GetChild(1).gameObject.GetComponent<Renderer>().enabled=false;
                arrowPointer.GetComponent<ArrowPointer>().arrowInstructions.SetActive(true);
            }
            gameManager.GetComponent<ModeManager>().Building = false;
            gameManager.GetComponent<ModeManager>().Upgrading = false;
            gameManager.GetComponent<ModeManager>().Archery = true;
            GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Reticle>().Hide();

            // In archery mode, only archerTower items and items tagged alwaysActivated stay
            // activated.
            VRInteractiveItem[] towers = FindObjectsOfType<VRInteractiveItem>();
            foreach (VRInteractiveItem loopTower in towers)
            {
                if (loopTower.gameObject.name == "archerTower" || loopTower.gameObject.tag == "alwaysActivated")
                {
                    loopTower.activated = true;
                }
                else
                {
                    loopTower.activated = false;
                }
            }

            //set the player's position to be at the tower, and rotate the player to aim them forward
            GameObject.FindGameObjectWithTag("Player").transform.position = transform.position + new Vector3(0, 9.6f, 0);
            // The tower view is 9.6 units above the item and yawed by -90 degrees. Going back to
            // building adds +90, so a round trip ends with the original yaw.
            GameObject.FindGameObjectWithTag("Player").transform.eulerAngles += new Vector3(0, -90f, 0);

            bowAndArrow.SetActive(true);
        }
        else if (gameManager.GetComponent<ModeManager>().Archery && m_InteractiveItem.name == "Cube") //entering building mode: going through portal
        {
            Debug.Log("GO TO WALL");
            if (arrowPointer.GetComponent<ArrowPointer>().showingFirstWave)
            {
                arrowPointer.GetComponent<ArrowPointer>().showingFirstWave = false;
            }

            VRInteractiveItem[] towers = FindObjectsOfType<VRInteractiveItem>();
            foreach (VRInteractiveItem loopTower in towers)
            {
                // Returning to building reactivates every interactive item.
                loopTower.activated = true;
            }
            arrowPointer.GetComponent<Renderer>().enabled = false;
            arrowPointer.GetComponent<ArrowPointer>().UIText.SetActive(false);
            bowAndArrow.SetActive(false);
            GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Reticle>().Show();
            gameManager.GetComponent<ModeManager>().Building = true;
            gameManager.GetComponent<ModeManager>().Archery = false;
            // Places the player at a fixed offset from the Cube item.
            GameObject.FindGameObjectWithTag("Player").transform.position = transform.position + new Vector3(-0.89f, -1.3f, 3f);
            GameObject.FindGameObjectWithTag("Player").transform.eulerAngles += new Vector3(0, 90f, 0);
        }

        // The camera fades back in even if neither branch matched, so a click never leaves the
        // view dark.
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<VRCameraFade>().FadeIn(true);
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<VRCameraFade>().OnFadeComplete -= fadeIn;
    }
}
