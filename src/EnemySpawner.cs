/*
 * Spawns one batch from waveComps once the first tower is built, at most one enemy per cooldown
 * tick. Spawners under one parent form the wave sequence: when a spawner has spawned everything
 * and no enemy is alive, it turns on the parent's second child, pays a bonus and destroys itself.
 * The last spawner wins the game, or in endless mode clones itself with a randomly rolled wave.
 * Start advances the ScoreManager wave count, so each spawner that becomes active counts as one
 * wave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemySpawner : MonoBehaviour
{

    [Serializable]
    public class WaveComponent
    {

        /// <summary>
        /// Not serialized, so it starts at zero in every copy.
        /// </summary>
        [NonSerialized]
        public int spawned;
        public GameObject enemyPrefab;
        public int num;
        public float spawnCD;
    }

    private bool playedWarhorn;

    public float moneyPerLevel;
    /// <summary>
    /// Budget for a rolled endless wave; at wave 3 with pointsToAdd 5 it is 20.
    /// </summary>
    public int spendingPoints;

    public GameObject gameManager;
    private ArrowPointer arrowPtr;
    private EnemyManager enemyManager;
    private ScoreManager scoreManager;

    public GameObject stageStart;
    public Transform pathStart;
    public bool chooseRandomPath;
    public Transform[] pathsToChoose;
    public float enemySpeed;
    private float spawnCD = 7f;
    private float spawnCDremaining = 7f;
    public int pointsToAdd = 5;

    /// <summary>
    /// Difficulty already spent while rolling a wave in makeNewWave.
    /// </summary>
    private int points;
    public WaveComponent[] waveComps;
    public int Enemies;

    public AudioClip warhornSound;
    private ShowUniversalMenu uniMenu;
    
    // Use this for initialization
    void Start()
    {
        scoreManager = FindObjectOfType<ScoreManager>();
        enemyManager = FindObjectOfType<EnemyManager>();
        arrowPtr = FindObjectOfType<ArrowPointer>();
        uniMenu = FindObjectOfType<ShowUniversalMenu>();
        var speedOfFirstEnemy = waveComps[0].enemyPrefab.GetComponent<Enemy>().speed;
        // The first spawn still waits the unscaled 7 s in spawnCDremaining. This scaled value is
        // overwritten by the first component's spawnCD on that first tick.
        spawnCD = spawnCD / speedOfFirstEnemy;
        Debug.Log("Spawn CD: " + spawnCD.ToString());

        scoreManager.increaseWave();
        spendingPoints = (scoreManager.waves + 1) * pointsToAdd;
        foreach (var waveComponent in waveComps)
        {
            Enemies += waveComponent.num;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (uniMenu.paused || scoreManager.gameOverBool) {
            return;
        }

        // Nothing counts down until the player builds a first tower.
        if (arrowPtr.firstTowerBuilt)
        {
            //times up, check if we should spawn, if we should then spawn with our spawnCD added
            spawnCDremaining -= Time.deltaTime;

            // Runs once per spawner: horn, banner, and wave digits.
            if (!playedWarhorn) {
                playedWarhorn = true;
                AudioSource warhorn = gameObject.AddComponent<AudioSource>();
                warhorn.clip = warhornSound;
                warhorn.Play();

                stageStart.GetComponent<Animator>().SetTrigger("WaveStartPop");

                stageStart.transform.Find("wave_start").gameObject.SetActive(true);
                

                Invoke("DisableWaveStart", 3f);

                // The digit children are indexed from zero, so wave 3 hides child 1 and shows
                // child 2.
                if (scoreManager.waves - 2 >= 0)
                {
                    //probably no sound for this
                    stageStart.transform.Find("wave_start").Find("number 3").GetChild(scoreManager.waves - 2).gameObject.SetActive(false);
                }

                stageStart.transform.Find("wave_start").Find("number 3").GetChild(scoreManager.waves - 1).gameObject.SetActive(true);
            }

            if (spawnCDremaining < 0)
            {
				spawnCDremaining = spawnCD;
                //time to start checking which thing to spawn
                //first, is the current enemy to spawn spawned fully?
                bool hasSpawned = false;
                // Components spawn in array order; one doesn't start until the one before it is
                // fully spawned.
                foreach (var waveComponent in waveComps)
                {
                    if (chooseRandomPath) {
                        // Range(0, n - 0.01) floored gives 0 to n - 1; with 3 paths, 0 to 2.
                        pathStart = pathsToChoose[Mathf.FloorToInt(UnityEngine.Random.Range(0f, pathsToChoose.Length - 0.01f))];
                    }

                    if (waveComponent.enemyPrefab.GetComponent<Enemy>().difficulty == 10) { //GI BOSS
                        pathStart = pathsToChoose[0];
                    }
                    if (waveComponent.enemyPrefab.name.Contains("Bird")) {
                        pathStart = GameObject.Find("FlyingPath").transform;
                    }

                    // Set for every component passed over, so the next delay is the spawnCD of the
                    // component that spawns.
                    spawnCD = waveComponent.spawnCD;
                    spawnCDremaining = spawnCD;

                    if (waveComponent.spawned < waveComponent.num)
                    {
                        waveComponent.spawned += 1;

                        //spawn thing
                        var go = Instantiate(waveComponent.enemyPrefab, pathStart.GetChild (0).position,
                            Quaternion.identity);

                        Enemy enemy = go.GetComponent<Enemy>();
                        // Zero means no multiplier; 1.5 turns speed 5 into 7.5 before the enemy's
                        // Start reads it.
                        if (enemySpeed != 0)
                        {
                            enemy.speed *= enemySpeed;
                        }


                        // Enemy.Start may still replace this path for certain models.
                        if (pathStart != null)
                        {
                            enemy.pathGO = pathStart.gameObject;
                        }

                        hasSpawned = true;
                        break;
                    }
                }

                if (!hasSpawned)
                {
                    //we've spawned everything, are we the last batch?

                    if (transform.parent.childCount > 1 && enemyManager.getEnemyCount() == 0) {
						//first thing, clear the enemymanagers list, we're having issues with that
						enemyManager.clearEnemies ();

                        //turn on the next batch
                        transform.parent.GetChild(1).gameObject.SetActive(true);

                        //add a point!
                        var sm = FindObjectOfType<ScoreManager>();
						sm.EnemiesDead = 0;
						// With moneyPerLevel 10, wave 4 gives 10 + 5·2 = 20; wave 3 gives 10 +
						// round(8.66) = 19.
						int moneyToAdd = (int)moneyPerLevel + Mathf.RoundToInt(5 * Mathf.Sqrt(sm.waves));

						sm.increaseMoney(moneyToAdd);

						print("money added: " + moneyToAdd.ToString());

						
						if (!arrowPtr.firstWaveDone)
						{
							arrowPtr.firstWaveDone = true;
						}

						Destroy(gameObject);
                    } else if (transform.parent.childCount <= 1 && enemyManager.getEnemyCount() == 0) {

                        if (scoreManager.endlessMode) {
                            makeNewWave();
                        } else {
                            //this is the last one, and nothing else to spawn -- we won!
                            FindObjectOfType<ArrowPointer>().winGame();
                        }
                        
                    }
                }
            }
        }
    }

    private void DisableWaveStart() {
        stageStart.transform.Find("wave_start").gameObject.SetActive(false);
    }

    /// <summary>
    /// Rolls the next endless wave into a copy of this spawner. The copy's Start then advances the
    /// wave, sums Enemies from the new array and plays the horn again.
    /// </summary>
    private void makeNewWave() {
        // Private unserialized fields such as points and playedWarhorn are not copied, so the
        // clone starts fresh.
        GameObject g = Instantiate(gameObject, transform.parent);
        EnemySpawner next = g.GetComponent<EnemySpawner>();

        List<WaveComponent> waveComponentList = new List<WaveComponent>();
        

        //choose random things to spawn

        while (points < spendingPoints)
        {
            var enemyNum = UnityEngine.Random.Range(0, scoreManager.enemyPrefabs.Length);
            var enemyPrefab = scoreManager.enemyPrefabs[enemyNum];

            // Draws random prefabs until the budget is spent, keeping only those that fit the
            // budget left and the wave curve.
            if (points + enemyPrefab.GetComponent<Enemy>().difficulty <= spendingPoints && fitsCurve(enemyPrefab.GetComponent<Enemy>()))
            {
                addEnemyToWave(enemyPrefab, waveComponentList);
            }
        }

        WaveComponent[] waveArr = new WaveComponent[waveComponentList.Count];
        for (int i = 0; i < waveComponentList.Count; i++) {
            waveArr[i] = waveComponentList[i];
        }

        //hook it up to the one that's spawning it
        next.waveComps = waveArr;


        Destroy(gameObject);
    }

    private void addEnemyToWave(GameObject enemyPrefab, List<WaveComponent> wc)
    {
        

        //add it to our list
        Enemy enemyStats = enemyPrefab.GetComponent<Enemy>();
        WaveComponent newWaveComp = new WaveComponent();
        newWaveComp.enemyPrefab = enemyPrefab;

        // First try 1 to 3, retries allow up to 4, until the count fits the budget left.
        var randomNum = UnityEngine.Random.Range(1, 4);
        while (randomNum * enemyStats.difficulty > spendingPoints - points)
        {
            randomNum = UnityEngine.Random.Range(1, 5);
        }

        //choose a num of how many to spawn
        points += randomNum * enemyStats.difficulty;
        newWaveComp.num = randomNum;
        // Each rolled component spawns every 1 to 2.5 s.
        newWaveComp.spawnCD = UnityEngine.Random.Range(1f, 2.5f);

        wc.Add(newWaveComp);
    }

    /// <summary>
    /// Holds back harder enemies by wave: difficulty 40 before bossLevel, 3 before wave 5, 2 before
    /// wave 3. At wave 4, difficulty 2 is allowed but 3 is not.
    /// </summary>
    private bool fitsCurve(Enemy enemy) {
        if (scoreManager.waves < scoreManager.bossLevel)
        {
            if (enemy.difficulty == 40) {    //boss level
            return false;
            }
        }

        if (scoreManager.waves < 5) {
            if (enemy.difficulty == 3)
            {
                return false;
            }
        }

        if (scoreManager.waves < 3) {
            if (enemy.difficulty == 2)
            {
                return false;
            }
        }

        return true;
    }

    #region random helpers
    private static int NextInt()
    {
        m_Seed = m_Seed * 1103515245 + 12345;
        return (int)((uint)(m_Seed / 65536) % 32768);
    }

    private static int m_Seed = 1337;

    private static int RandomRange(int min, int max)
    {
        int value = NextInt();
        return (value % (max - min)) + min;
    }

    private static bool PercentChance(int percent)
    {
        return RandomRange(1, 100) <= percent;
    }
    #endregion
}
