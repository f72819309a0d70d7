/*
 * Holds the tutorial and win state for a stage, which other scripts read and set. Hitting the
 * tutorial target calls disableArrowInstructions, which starts the game in ScoreManager, and then
 * either showHint or skipTutorial. winGame shows the win text once and stores a per-stage flag in
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
public class ArrowPointer : MonoBehaviour {

    public bool statsInstructions;
    public bool firstTowerBuilt;
    public GameObject UIText;
    public bool pointingToTower;
    public bool pointingToWall;
    public GameObject mainCam;
    public GameObject arrowInstructions;
    public int shotsFired;
    public bool firstWaveDone;
    public bool showingFirstWave;
    public bool upgradedFirstTower;
    ModeManager mm;
    public bool showingUpgradePrompt;
    public GameObject firstUI;
    public bool finishedTutorial;
    public bool allDone;
    public float ogY;
    public bool gameWon;
    public GameObject bowAndArrow;
    public GameObject WinText;
    public GameObject tapThis;
    public GameObject UIDialogs;
    public Transform enemySpawner;
    public GameObject UIStats;
    public GameObject hint;

    // Use this for initialization
    void Start () {
        allDone = false;
        ogY = transform.position.y;
        finishedTutorial = false;
        statsInstructions = true;
        firstTowerBuilt = false;
		pointingToTower = false;
        firstWaveDone = false;
        showingFirstWave = false;
        upgradedFirstTower = false;
        showingUpgradePrompt = false;
        shotsFired = 0;
        gameWon = false;
        mm = FindObjectOfType<ModeManager>();
    }
    
    public void winGame()
    {
        // gameWon guards this block, so repeated calls neither move the text again nor rewrite the
        // flag.
        if (gameWon == false)
        {
            gameWon = true;
            WinText.SetActive(true);
            
            // The key is the stage name plus "_beat"; for example, "stage1_beat" is set to 1.
            PlayerPrefs.SetInt(FindObjectOfType<ScoreManager>().stageName + "_beat", 1);

            WinText.transform.position = new Vector3(-4.57f, 7.62f, 4.1f);

        }

    }

    public void disableArrowInstructions()
    {
        FindObjectOfType<ScoreManager>().gameInProgress = true;
        // The instructions object is removed after a one-second delay.
        Destroy(arrowInstructions, 1);
    }

    /// <summary>
    /// Marks every tutorial step as done, enables the first child of the enemy spawner and removes
    /// the hint.
    /// </summary>
    public void skipTutorial()
    {
        firstWaveDone = true;
        showingFirstWave = false;

        upgradedFirstTower = true;
        showingUpgradePrompt = false;

        firstTowerBuilt = true;
        allDone = true;

        finishedTutorial = false;
        shotsFired = 6;
        statsInstructions = false;

        enemySpawner.GetChild(0).gameObject.SetActive(true);
        Destroy(hint);
    }

    public void showHint()
    {
        StartCoroutine(activateHint());
    }

    IEnumerator activateHint()
    {
        // The hint appears one second after showHint is called.
        yield return new WaitForSeconds(1);
        hint.SetActive(true);
    }
}
