/*
 * Keeps one stage's score state: lives, castle health, gold and wave count, shown through text
 * meshes and a health bar made of child objects. Start reports the stage launch to the
 * AnalyticsManager when one exists, records full health and the bar width, and in endless mode
 * replaces the spawner's children with a fresh waveSpawn instance. TakeDamage and LoseLife both
 * lead to GameOver when health or lives reach zero, and GameOver runs its effects, analytics and
 * music change once. Gold changes made through increaseMoney also refresh the gold text and the
 * thunder cloud's visibility.
 */
using System.Drawing.Printing;
using System.Drawing.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Runtime.ConstrainedExecution;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class ScoreManager : MonoBehaviour {

    public string stageName;
    /// <summary>
    /// LoseLife subtracts from this and calls GameOver at zero or below.
    /// </summary>
    public int lives = 20;

    /// <summary>
    /// Start copies this into totalHealth, so the inspector value is the full health.
    /// </summary>
    public float towerHealth;
    public int money;
    public GameObject moneyText;
    public GameObject wavesText;
    public int EnemiesDead;

    public int waves;
    public GameObject healthBar;
    public float totalHealth;

    public float ogScale;

    public GameObject gameOver;
    public GameObject castleFire;

    /// <summary>
    /// Fraction of totalHealth below which the next bar segment is removed, dropping one twelfth
    /// per segment; starting at 11/12 with totalHealth 120, the first segment goes once health
    /// falls below 110.
    /// </summary>
    public float bracket = 1.0f / 12 * 11;
    public float ogBracket = 1.0f / 12 * 11;

    public MusicManager gameOverMusic;
    public MusicManager gameMusic;

    public GameObject doorBreakPrefab;
    public Transform door;

    /// <summary>
    /// Set by GameOver so that later calls return at once.
    /// </summary>
    public bool gameOverBool;

    public bool gameInProgress;
    public bool endlessMode;
    public GameObject[] enemyPrefabs;

    private AnalyticsManager analyticsManager;

    public int bossLevel;
    
    private void Start()
    {
        // Find analytics manager
        analyticsManager = FindObjectOfType<AnalyticsManager>();
        endlessMode = MenuManager.endlessMode;
        
        // Log stage launch
        if (analyticsManager != null)
        {
            analyticsManager.LogStageLaunched(stageName, endlessMode);
        }
        
        totalHealth = towerHealth;
        ogScale = healthBar.transform.localScale.x;
        gameOverBool = false;

        if (endlessMode)
        {
            // Destroy takes effect at the end of the frame, so the children keep their indices and
            // the loop reaches each of them.
            for (int i = 0; i < EnemySpawner.childCount; i++)
            {
                Destroy(EnemySpawner.GetChild(i).gameObject);
            }

            // The new spawner is parented under EnemySpawner and gets the paths and stage start
            // before its own Start runs.
            GameObject spawner = Instantiate(waveSpawn, EnemySpawner);
            EnemySpawner spawnScript = spawner.GetComponent<EnemySpawner>();
            spawnScript.pathsToChoose = paths;
            spawnScript.stageStart = stageStart;
        }

        // A zero gain only refreshes the gold text and the thunder cloud.
        increaseMoney(0);

        // Track starting wealth properly
        totalGoldEarned = money;
    }

    public void LoseLife(int l = 1)
    {
        lives -= l;
        if (lives <= 0)
        {
            GameOver();
        }
    }

    public void TakeDamage(int enemyDamage)
    {
        towerHealth -= enemyDamage;
        Instantiate(doorBreakPrefab, door.position, Quaternion.identity);
        float newHealthScale = towerHealth / totalHealth;
        newHealthScale *= ogScale;
        // Twelfths of totalHealth this hit covers: with totalHealth 120 and 25 damage, 25 / 10
        // floors to 2; the value is only printed.
        int numOfRectofEnemDam = Mathf.FloorToInt(enemyDamage / (totalHealth / 12));

        print("NUM OF RECT: " + numOfRectofEnemDam);
        // Hits above 90 lower bracket by four twelfths without comparing health to it, and remove
        // four segments only while more than three remain.
        if(enemyDamage > 90)
        {
            if(healthBar.transform.childCount > 3)
            {
                Destroy(healthBar.transform.GetChild(healthBar.transform.childCount - 1).gameObject);
                Destroy(healthBar.transform.GetChild(healthBar.transform.childCount - 2).gameObject);
                Destroy(healthBar.transform.GetChild(healthBar.transform.childCount - 3).gameObject);
                Destroy(healthBar.transform.GetChild(healthBar.transform.childCount - 4).gameObject);
            }

            bracket = bracket - (1.0f / 12);
            bracket = bracket - (1.0f / 12);
            bracket = bracket - (1.0f / 12);
            bracket = bracket - (1.0f / 12);
        }
        else if (towerHealth < totalHealth * bracket || towerHealth == 0)
        {

            // Otherwise at most one segment and one twelfth go per hit: totalHealth 120, bracket
            // 11/12, health 120 taking 15 gives 105 < 110, so bracket becomes 10/12.
            bracket = bracket - (1.0f / 12);

            if (healthBar.transform.childCount > 0)
            {
                Destroy(healthBar.transform.GetChild(healthBar.transform.childCount - 1).gameObject);
            }
        }

        // Runs after the bar update, so the segment for this hit is removed before GameOver hides
        // the rest.
        if (towerHealth <= 0 )
        {
            GameOver();
        }
    }

    public void GameOver()
    {
        if (gameOverBool)
        {
            return;
        }

        gameOverBool = true;
        doorBreak.GetComponent<ParticleSystem>().Play();
        door.gameObject.SetActive(false);
        doorBreakGeo.SetActive(true);
        for (int i = 0; i < healthBar.transform.childCount; i++)
        {
            healthBar.transform.GetChild(i).gameObject.SetActive(false);
        }

        Enemy[] enemies = FindObjectsOfType<Enemy>();
        foreach(Enemy enemy in enemies)
        {
            enemy.InvadeCastle();
        }

        // Time.time is seconds since the application started, not since this stage began; the
        // player ID falls back to "Anonymous" unless PlatformInitialize gives a non-empty one.
        if (analyticsManager != null)
        {
            string playerId = "Anonymous"; // Default if we can't find an ID
            if (FindObjectOfType<PlatformInitialize>() && FindObjectOfType<PlatformInitialize>().m_myOculusID != string.Empty)
                playerId = FindObjectOfType<PlatformInitialize>().m_myOculusID;
                
            // Log single player game over
            analyticsManager.LogGameOverSingle(waves, Time.time, false, totalGoldEarned, playerId);
        }

        gameOver.SetActive(true);

        castleFire.SetActive(true);
        gameMusic.StopMusic(); gameOverMusic.PlayMusic();

        Debug.Log("Game over");
    }

    private void goToGameOver()
    {
        SceneManager.LoadScene("GAME_OVER");
    }

    public void increaseWave()
    {
        waves++;
        wavesText.GetComponent<TextMesh>().text = ("Wave: " + waves.ToString());
    }

    /// <summary>
    /// Negative gain spends gold; only gains count in totalGoldEarned.
    /// </summary>
    public void increaseMoney(int gain)
    {
        money += gain;
        totalGoldEarned += Mathf.Max(gain, 0);
        moneyText.GetComponent<TextMesh>().text = money.ToString() + "g";

        // Cost 50 with 40 gold hides the cloud; this runs on every change, so spending below the
        // cost hides it again.
        if (money >= thunderCloud.GetComponent<ThunderCloud>().cost)
        {
            thunderCloud.SetActive(true);
        }
        else
        {
            thunderCloud.SetActive(false);
        }
    }

    public void ChangeText()
    {
        // ChangeText and LeaveText overwrite the gold display until the next increaseMoney call
        // rewrites it.
        moneyText.GetComponent<TextMesh>().text = "ENTERED";
    }

    public void LeaveText()
    {
        moneyText.GetComponent<TextMesh>().text = "exited";
    }

    public Transform EnemySpawner;
    public GameObject waveSpawn;
    public Transform[] paths;
    public GameObject stageStart;
    public GameObject doorBreak;
    public GameObject doorBreakGeo;
    public GameObject thunderCloud;
    
    // Track total gold earned
    private int totalGoldEarned;
}
