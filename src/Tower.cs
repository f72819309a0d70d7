/*
 * Runs one placed tower. Each frame it finds the nearest enemy on the ground plane and turns its
 * turret toward it. When its cooldown has run out and the target is in range, it spawns a
 * projectile, and ShootAt computes the projectile's arc values. Lightning towers instead shoot an
 * enemy as they attach to it in range and detach when it leaves range. upgradeTarget shows the
 * upgrade panel and upgradeTower acts on it: it spawns the next-level prefab at the same position,
 * charges the ScoreManager and destroys this object. buildTower and the prefab overload of
 * upgradeTower replace the tower the same way, and all of them rely on the managers, camera and
 * turret pivot that Start looks up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRStandardAssets.Showcase;

public class Tower : MonoBehaviour
{
    /// <summary>
    /// Measured on the XZ plane between the tower and an enemy's first child, and also passed to
    /// ModeManager to size the range display.
    /// </summary>
    public float range = 10f;

    /// <summary>
    /// Start fills this from nextLevelPrefab1 and nextLevelPrefab2, and buildTower indexes it with
    /// a 1-based choice.
    /// </summary>
    public GameObject[] upgrades = new GameObject[2];
    private Transform turretTransform;

    public Transform xRot;
    /// <summary>
    /// True while the nearest target is in range; the lock-on sound plays only on the frame it
    /// turns true.
    /// </summary>
    bool lockedOn;
    public string towerType;
    public GameObject bulletPrefab;
    public GameObject bulletSpawn;
    public GameObject nextLevelPrefab1;
    public GameObject nextLevelPrefab2;
    /// <summary>
    /// Seconds between shots; fireCooldownLeft counts down only on frames that have a target in
    /// range, and is reset to this value when a shot is due.
    /// </summary>
    public float fireCooldown = 1.5f;
    public float fireCooldownLeft;
    public float radius;

    public int cost = 5;
    public int upgradeCost = 10;
    public float damage = 1;
    public float upgradeStart;
    public Transform mainCam;
    public ModeManager Mm;
    public ScoreManager Sm;
    public GameObject upgradingText;
    public GameObject upgradeUI;
    public TextMesh upgradeCostText;
    public GameObject displayBullet;
    public GameObject arrowPtr;
    public Vector3 ogScale;
    ShowUniversalMenu uniMenu;
    private EnemyManager enemyManager;
    /// <summary>
    /// Seconds the idle projectile model stays hidden after a shot before Update shows it again.
    /// </summary>
    public float displayBulletCD;
    private float displayBulletCDLeft;

    private Animator anim;

    public AudioClip fireNoise;
    public AudioClip lockOn;

    private UpgradingUI upgradeTowerUI;
    private BuildingManager buildingManager;

    //projectile arc
    public float firingAngle;
    /// <summary>
    /// Used with firingAngle in ShootAt to derive the launch speed, and handed on to each Bullet.
    /// </summary>
    public float gravity;
    private AudioSource audioSrc;

    void Start()
    {
        buildingManager = FindObjectOfType<BuildingManager>();
        upgradeTowerUI = FindObjectOfType<UpgradingUI>();
        enemyManager = FindObjectOfType<EnemyManager>();
        uniMenu = FindObjectOfType<ShowUniversalMenu>();
        upgrades[0] = nextLevelPrefab1;
        upgrades[1] = nextLevelPrefab2;
        arrowPtr = GameObject.Find("arrowPointerObj");
        ogScale = transform.localScale;
        displayBulletCDLeft = displayBulletCD;
        audioSrc = GetComponent<AudioSource>();

        if (GetComponent<Animator>())
        {
            anim = GetComponent<Animator>();
        }
        else
        {
            anim = null;
        }
        mainCam = GameObject.FindGameObjectWithTag("MainCamera").transform;
        // The panel is aimed at the camera once, at spawn, and nothing in this class re-aims it
        // later.
        upgradeUI.transform.LookAt(mainCam, Vector3.up);
        upgradeUI.transform.localEulerAngles += new Vector3(90, 0);
        // Child 1 of the panel holds the cost text; child 0 is the indicator that upgradeTarget
        // shows when the tower is maxed out or unaffordable.
        upgradeCostText = upgradeUI.transform.GetChild(1).GetComponent<TextMesh>();
        // Prefabs name the yaw pivot either Yrotate or Y_rotate, and Update rotates whichever one
        // is found.
        turretTransform = transform.Find("Yrotate");
        if(turretTransform == null)
        {
            turretTransform = transform.Find("Y_rotate");
        }
        Mm = FindObjectOfType<ModeManager>();
        Sm = FindObjectOfType<ScoreManager>();
    }

    /// <summary>
    /// Shows the panel with a range preview and the cost, then picks a hide delay: 3 seconds when
    /// there is no next level or too little money, otherwise 7 seconds.
    /// </summary>
    public void upgradeTarget()
    {
        upgradeUI.SetActive(true);
        Mm.activateRange(transform, range);
        upgradeCostText.text = upgradeCost + "g";
        upgradeCostText.color = new Color(.6f, 1f, .4f);
        upgradeUI.transform.GetChild(0).gameObject.SetActive(false);
        // Re-enabled here because upgradeTower disables this collider.
        upgradeUI.GetComponent<BoxCollider>().enabled = true;
        // Check if maxed out
        if (nextLevelPrefab1 == null)
        {
            upgradeUI.transform.GetChild(0).gameObject.SetActive(true);
            upgradeCostText.text = "MAX LEVEL";
            upgradeCostText.color = new Color(1f, .2f, .2f);
            StartCoroutine(DeactivateUpgrade(3f));
        }
        else if (Sm.money < upgradeCost)
        {
            upgradeUI.transform.GetChild(0).gameObject.SetActive(true);
            upgradeCostText.color = new Color(1f, .2f, .2f);
            StartCoroutine(DeactivateUpgrade(3f));
        } else
        {
            StartCoroutine(DeactivateUpgrade(7f));
        }
    }

    /// <summary>
    /// Several of these can be pending at once, and the first one to finish hides the panel.
    /// </summary>
    private IEnumerator DeactivateUpgrade(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        upgradeUI.SetActive(false);
      
    }

    /// <summary>
    /// The new instance appears at once, while this one is destroyed a second later, so both exist
    /// briefly.
    /// </summary>
    public void upgradeTower()
    {
        if(nextLevelPrefab1 == null)
        {
            return;
        }
        if (Sm.money >= upgradeCost)
        {
            GameObject newTower = Instantiate(nextLevelPrefab1, transform.position, Quaternion.identity);
            Tower newScript = newTower.GetComponent<Tower>();
            Sm.increaseMoney(-1 * upgradeCost);
            // Integer division grows the cost by a fifth, so 10 becomes 12; in endless mode it
            // then grows by half again, 12 to 18, and the new tower inherits 18.
            upgradeCost += (upgradeCost/5);
            StartCoroutine(DeactivateUpgrade(1f));

            float oldDMG;
            if (Sm.endlessMode)
            {
                //Endless mode, upgrade to current stats * 1.05/1.07
                range *= 1.05f;
                // Endless stats compound from this tower's own values, for example range 10 to
                // 10.5, cooldown 1.5 to 1.4 and damage 10 to 10.7.
                fireCooldown -= .1f;
                oldDMG = damage;
                damage *= 1.07f;

                newScript.damage = damage;
                newScript.range = range;
                newScript.fireCooldown = fireCooldown;
                newScript.fireNoise = fireNoise;
                newScript.lockOn = lockOn;
                newScript.arrowPtr = arrowPtr;
                upgradeCost += (upgradeCost / 2);
                newScript.upgradeCost = upgradeCost;
                // Gives the new tower this tower's next prefab when its own is empty, so in
                // endless mode it keeps offering an upgrade.
                if (newScript.nextLevelPrefab1 == null)
                {
                    newScript.nextLevelPrefab1 = nextLevelPrefab1;
                }
                upgradeUI.transform.GetChild(0).gameObject.SetActive(Sm.money < upgradeCost);
                // The gain is floored, so 10 to 10.7 reads "+0 damage!".
                upgradeCostText.text = "+" + Mathf.FloorToInt(damage - oldDMG).ToString() + " damage!";
                Mm.ShowRange.transform.localScale = new Vector3(range / 10, .1f, range / 10);
            } else {
                // Outside endless mode the new tower keeps its prefab stats, and the gain shown is
                // the prefab's damage minus this tower's damage.
                oldDMG = newScript.damage;
                upgradeUI.transform.GetChild(0).gameObject.SetActive(Sm.money < upgradeCost);
                upgradeCostText.text = "+" + Mathf.FloorToInt(oldDMG - damage).ToString() + " damage!";
                Mm.ShowRange.transform.localScale = new Vector3(newScript.range / 10, .1f, newScript.range / 10);
            }


            transform.GetChild(0).gameObject.SetActive(false);
            // Disabling the collider keeps the panel from being used again during the one-second
            // delay before Destroy.
            upgradeUI.GetComponent<BoxCollider>().enabled = false;


            Destroy(gameObject, 1f);
        }
    }

    void Update()
    {
        // While paused, targeting, cooldowns and the display-bullet timer all stand still.
        if (uniMenu.paused)
        {
            return;
        }

        var enemies = enemyManager.getEnemies();
        Enemy closestEnemy = null;
        float closestDistance = Mathf.Infinity;

        // Heights are zeroed, so range is a horizontal distance to the enemy's first child.
        Vector3 towerPos = new Vector3(transform.position.x, 0, transform.position.z);
        foreach (Enemy enemy in enemies)
        {
            // A null entry ends the whole frame's update, not just this loop.
            if(enemy == null)
            {
                return;
            }
            Vector3 enemyPos = new Vector3(enemy.transform.GetChild(0).position.x, 0, enemy.transform.GetChild(0).position.z);
            float distance = Vector3.Distance(towerPos, enemyPos);

            //Added bugfix for Rogue enemy lightning and archer
            if(closestEnemy == null || distance < closestDistance)
            {
                // Enemies whose object name contains Rogue are never picked as the nearest target,
                // but the Lightning code below still handles them.
                if (!enemy.gameObject.name.Contains("Rogue"))
                {
                    closestEnemy = enemy;
                    closestDistance = distance;
                }
            }

            //attach all lightning towers to enemy; each shoots an enemy once when it attaches
            if(towerType == "Lightning" && distance <= range && enemy.lightningTowers.Add(this))
            {
                ShootAt(enemy);
            }
            else if(towerType == "Lightning" && distance > range)
            {
                // Detaching on leaving range means re-entering range attaches the tower again and
                // fires another shot.
                enemy.lightningTowers.Remove(this);
            }
            
        }
        if (closestEnemy == null)
        {
            return;
        }

        //if a target is selected, then lock-on and fire
        Vector3 enemyP = new Vector3(closestEnemy.transform.GetChild(0).position.x, 0, closestEnemy.transform.GetChild(0).position.z);
        Vector3 aimDir = enemyP - towerPos;
        if (aimDir.magnitude <= range)
        {
            if (!lockedOn)
            {
                audioSrc.PlayOneShot(lockOn, 0.15f);
                lockedOn = true;
            }
            Quaternion rotation = Quaternion.LookRotation(aimDir);
            // The pivot turns by a limited angle each frame rather than snapping to the target.
            turretTransform.rotation = Quaternion.RotateTowards(turretTransform.rotation, rotation, Time.time * 0.07f);
            //if (Tower Is Cannon)
            if (towerType == "Cannon")
            {
                //Aim turret's x-rotation towards enemy
                Quaternion pitchRotation = Quaternion.LookRotation(closestEnemy.transform.GetChild(0).position - xRot.position);
                // Only a Cannon pitches: xRot takes its pitch from the enemy's full 3D position
                // and copies yaw and roll from the turret.
                xRot.rotation = Quaternion.Euler(pitchRotation.eulerAngles.x, turretTransform.rotation.eulerAngles.y, turretTransform.rotation.eulerAngles.z);
            }
            // Projectiles spawn with the turret's yaw rotation and ignore the cannon pitch.
            bulletSpawn.transform.rotation = turretTransform.rotation;
            fireCooldownLeft -= Time.deltaTime;
        }
        else
        {
            lockedOn = false;
        }

        if (!displayBullet.activeInHierarchy)
        {
            // The model that ShootAt hides comes back once displayBulletCD seconds have passed.
            displayBulletCDLeft -= Time.deltaTime;
            if (displayBulletCDLeft <= 0)
            {
                displayBullet.SetActive(true);
                displayBulletCDLeft = displayBulletCD;
            }
        }

        if (fireCooldownLeft <= 0 && aimDir.magnitude <= range)
        {
            // The cooldown resets even when no shot follows, so a Lightning tower fires only
            // through the attach path above.
            fireCooldownLeft = fireCooldown;
            //if target is not null and Tower is not lightning
            if (!closestEnemy.dead && towerType != "Lightning")
            {
                ShootAt(closestEnemy);
            }
        }

    }

    //This routine is used by UniversalMenu to build a tower onto this tower spot
    public void buildTower(int choice)
    {
        // choice is 1-based: 1 selects upgrades[0] and 2 selects upgrades[1].
        choice--;
        // Affordability is judged by the prefab's Tower.cost, and the new instance's cost is what
        // gets charged.
        if (upgrades[choice] != null && Sm.money >= upgrades[choice].GetComponent<Tower>().cost)
        {

            //Instantiate the tower
            GameObject newTower;
            if (choice < upgrades.Length)
            {
                newTower = Instantiate(upgrades[choice], transform.position, Quaternion.identity);
            }
            else
            {
                newTower = new GameObject();
            }
            Mm.currentTower = newTower;
            Mm.Upgrading = false;

            //reflect all the new attributes in TowerSpot onto the newly built tower
            Tower newScript = newTower.GetComponent<Tower>();
            upgradingText.transform.parent.gameObject.SetActive(false);
            upgradeUI.SetActive(false);
            Sm.increaseMoney(-1*newScript.cost);
            Mm.ShowRange.transform.localScale = new Vector3(2*newScript.range, .01f, 2*newScript.range);
            Mm.ShowRange.SetActive(true);

            //remove current tower scripts
            
            Destroy(gameObject);
        }
    }

    //similar to ^^^ but uses a new Tower Prefab to replace it
    public void upgradeTower(GameObject newTower)
    {
        print("upgrade tower called");
        // The argument is a prefab: it is priced by its own Tower.cost, then the parameter is
        // reused to hold the spawned instance.
        if (newTower != null && Sm.money >= newTower.GetComponent<Tower>().cost)
        {
            print("enough money to upgrade");
            //Instantiate the tower
            newTower = Instantiate(newTower, transform.position, Quaternion.identity);
            Mm.currentTower = newTower;
            Mm.Upgrading = false;

            //reflect all the new attributes in TowerSpot onto the newly built tower
            Tower newScript = newTower.GetComponent<Tower>();
            upgradingText.transform.parent.gameObject.SetActive(false);
            upgradeUI.SetActive(false);
            Sm.increaseMoney(-1 * newScript.cost);
            Mm.ShowRange.transform.localScale = new Vector3(2 * newScript.range, .01f, 2 * newScript.range);
            Mm.ShowRange.SetActive(true);
            //Deactivate upgrade UI (same as backPush()
            Mm.ShowingUI = false;
            upgradeUI.GetComponent<UpgradeTower>().show = false;
            upgradeTowerUI.hide();
            upgradingText.GetComponent<TextMesh>().color = new Color(.33f, 0f, 0f);

            upgradingText.transform.parent.gameObject.SetActive(false);
            // The first upgrade ends the tutorial. Objects named Cube or archerTower and those
            // tagged alwaysActivated are deactivated, and every other VRInteractiveItem in the
            // scene is activated.
            if (!arrowPtr.GetComponent<ArrowPointer>().upgradedFirstTower)
            {
                arrowPtr.GetComponent<ArrowPointer>().upgradedFirstTower = true;
                arrowPtr.GetComponent<Renderer>().enabled = false;
                arrowPtr.GetComponent<ArrowPointer>().UIText.SetActive(true);
                //Let's finish the tutorial off here
                VRStandardAssets.Utils.VRInteractiveItem[] itemArr = FindObjectsOfType<VRStandardAssets.Utils.VRInteractiveItem>();
                foreach (VRStandardAssets.Utils.VRInteractiveItem item in itemArr)
                {
                    if (item.gameObject.name == "Cube" || item.gameObject.name == "archerTower" || item.gameObject.tag == "alwaysActivated")
                    {
                        item.activated = false;
                    }
                    else
                    {
                        item.activated = true;
                    }
                }
                arrowPtr.GetComponent<ArrowPointer>().showingUpgradePrompt = false;
                arrowPtr.GetComponent<ArrowPointer>().UIText.transform.GetChild(0).gameObject.GetComponent<TextMesh>().text = "\n You've got the basics down! \n Good luck Watcher! \n Tap to begin";
                arrowPtr.GetComponent<ArrowPointer>().finishedTutorial = true;
                //start up the pulse again
                arrowPtr.GetComponent<ArrowPointer>().ogY = arrowPtr.transform.position.y;

            }
            upgradeUI.SetActive(false);
            Mm.Upgrading = false;
            // Restores the scale captured in Start before this object is destroyed.
            transform.localScale = ogScale;

            //remove current tower scripts

            Destroy(gameObject);
        }
    }

    private IEnumerator WaitX(float seconds)
    {
        yield return new WaitForSeconds(seconds);
    }

    /// <summary>
    /// Triggers the Fire animation if there is an Animator, plays the shot sound, hides the display
    /// bullet and spawns bulletPrefab at bulletSpawn. Goo shots carry only damage, while the rest
    /// also get a target, a splash radius and arc values.
    /// </summary>
    void ShootAt(Enemy e)
    {
        if (anim)
        {
            anim.SetTrigger("Fire");
        }
        audioSrc.PlayOneShot(fireNoise, .7f);
        if(towerType == "Rock")
        {
            StartCoroutine(WaitX(.9f));

            
        }
        

        if(towerType == "Goo")
        {
            displayBullet.SetActive(false);
            GameObject bulletObject = Instantiate(bulletPrefab, bulletSpawn.transform.position, bulletSpawn.transform.rotation);
            Goop goop = bulletObject.GetComponent<Goop>();
            goop.damage = damage;
        }
        else
        { //Lightning, Rock, Cannon, and Archer towers use same Bullet prefab and Bullet.cs
            displayBullet.SetActive(false);
            GameObject bulletObject = Instantiate(bulletPrefab, bulletSpawn.transform.position, bulletSpawn.transform.rotation);
            Bullet bullet = bulletObject.GetComponent<Bullet>();
            bullet.target = e.transform.GetChild(0);
            bullet.damage = damage;
            bullet.radius = radius;

            //Physics code to calculate where to throw the bullet
            float displacement = Vector3.Distance(bulletSpawn.transform.position, e.transform.GetChild(0).position);
            // With displacement 10, firingAngle 45 and gravity 10: sin 90° / 10 = 0.1, so
            // startVelocity = 100, Vx = 10·cos 45° / 2 ≈ 3.54 and Vy = 10·sin 45° ≈ 7.07. An angle
            // of 0 or 90 makes the sine zero and the speed infinite.
            float startVelocity = displacement / (Mathf.Sin(2*firingAngle*Mathf.Deg2Rad)/gravity);
            float Vx = Mathf.Sqrt(startVelocity) * Mathf.Cos(firingAngle * Mathf.Deg2Rad)/2;
            float Vy = Mathf.Sqrt(startVelocity) * Mathf.Sin(firingAngle * Mathf.Deg2Rad);

            
            //Give bullet component the calculated data
            bullet.gravity = gravity;
            bullet.Vy = Vy;
            bullet.Vx = Vx;
            bullet.elapsed_time = 0;
            // Flight time is the straight-line distance over Vx plus 0.3 seconds: 10 / 3.54 + 0.3
            // ≈ 3.13 s in the example above.
            bullet.flightDuration = displacement / Vx + .3f;
            
        }
        
    }
}
