/*
 * Drives a single arrow from when it is spawned until it sticks, breaks or is destroyed. Start
 * makes the body kinematic with no gravity so it rests on the bow until Fire turns physics on.
 * While the arrow flies, Update keeps it pointed along its velocity. OnCollisionEnter picks one
 * branch by the collider's tag, name or component: it damages enemies and applies ice or fire
 * effects, or triggers barrels, switches, power-ups and tutorial targets. hitTarget is the shared
 * ending that attaches the arrow to what it hit and removes its physics.
 */
using UnityEngine;

public class ArrowController : MonoBehaviour {

	public GameObject EnemyHit;
	public float arrow_speed = 10f;
	public float damage;
	bool b_fire = false;
	Vector3 forwardDir = new Vector3(0, -1, 0);
	Rigidbody rb;
	TrailRenderer trail;
	/// <summary>
	/// Set on the first counted impact. Once true, later collisions are ignored and Update stops
	/// turning the arrow.
	/// </summary>
	bool hitSomething;
	ModeManager mm;
    public AudioClip arrowHitSoft;
    public AudioClip arrowHitTwang;
    public AudioClip switchPushed;
    public AudioClip powerUpHit;
    public AudioClip towerTargetHit;
    AudioSource audioSrc;
    /// <summary>
    /// Compared against "Ice" and "Fire" to choose the extra effect applied to enemies.
    /// </summary>
    public string arrowType;
    Animator anim;
    public GameObject sparkEffect;
    ScoreManager scoreManager;
    // Use this for initialization
    void Start () {
		hitSomething = false;
		rb = GetComponent<Rigidbody>();
		rb.useGravity = false;
		rb.isKinematic = true;
        scoreManager = FindObjectOfType<ScoreManager>();
        mm = FindObjectOfType<ModeManager>();
        audioSrc = GetComponent<AudioSource>();
        anim = GetComponent<Animator>();


	}
	
	
	// Update is called once per frame
	void Update () {
		
		if (b_fire)
		{
			if (rb != null)
			{
				if (rb.velocity != Vector3.zero)
				{
					if (hitSomething == false)
					{
						// Facing the velocity makes the tip follow the arc that gravity bends
						// after Fire.
						transform.rotation = Quaternion.LookRotation(rb.velocity);

					}
				}
			}
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		Collider other = collision.collider;
		if (hitSomething)
			return;
		// The collider is switched off on the first contact of any kind, including the ignored
		// player and tower cases below.
		GetComponent<BoxCollider>().enabled = false;

		// Touching the player, the camera or the archer tower ends handling without marking a hit.
		if (other.tag == "Player" || other.tag == "MainCamera" || other.name == "archerTower")
		{
			return;
		}
		
		if (other.name == "Headshot")
		{
            audioSrc.PlayOneShot(arrowHitSoft);

            hitSomething = true;

			Vector3 hitOffset = new Vector3(0, 0.5f);

			Instantiate(EnemyHit, other.transform.position + hitOffset, Quaternion.Euler(-90, 0, 0));

			
			// The headshot collider sits two levels below the object that carries the Enemy
			// component.
			Enemy enemy = other.transform.parent.parent.gameObject.GetComponent<Enemy>();
            enemy.GetHitByArrow(damage);
            hitTarget(enemy.animRoot, true);
            if (arrowType == "Ice")
            {
                enemy.GetFrozen();

            }
            // A fire arrow starts a burn on an enemy that was not recently burned. Otherwise it
            // deals ten times its damage at once, so 30 damage becomes a 300 hit.
            if(arrowType == "Fire")
            {
                if (!enemy.recentlyBurned)
                {
                    enemy.GetBurned(damage);
                }
                else
                {
                    enemy.TakeDamage(damage * 10);
                }
            }
		}
        else if(other.name == "CrystalShot" || other.GetComponent<Crystal>())
        {
            print("crystal shot");
            audioSrc.PlayOneShot(arrowHitSoft);

            hitSomething = true;
            hitTarget(other.transform, true);



            Instantiate(EnemyHit, other.transform.position, Quaternion.Euler(-90, 0, 0));
            Enemy enemy = other.GetComponent<Crystal>().enemy;
            // Crystal hits deal double damage to the crystal's enemy. Fire arrows here always set
            // a burn of ten times the damage.
            enemy.GetHitByArrow(damage * 2);

            if (arrowType == "Ice")
            {
                enemy.GetFrozen();
            }
            if (arrowType == "Fire")
            {
                enemy.GetBurned(damage * 10);
            }

        }
        else if(other.tag == "Enemy")
        {

            hitTarget(other.gameObject.GetComponent<Enemy>().animRoot, true);
            audioSrc.PlayOneShot(arrowHitSoft);

            hitSomething = true;

            Vector3 hitOffset = new Vector3(0, 0.5f);

            Instantiate(EnemyHit, other.transform.GetChild(0).position, Quaternion.Euler(-90, 0, 0));

            Enemy enemy = other.GetComponent<Enemy>();

            // A dead enemy still gets the arrow attached and the hit effect, but takes no damage
            // and no status effect.
            if (enemy.dead)
            {
                return;
            }

            enemy.GetHitByArrow(damage);
            if (arrowType == "Ice")
            {
                enemy.GetFrozen();
            }
            if(arrowType == "Fire")
            {
                // Fire hits on the body enlarge a child of the arrow fivefold.
                transform.GetChild(0).GetChild(1).localScale *= 5;
                if (enemy.recentlyBurned)
                {
                    enemy.TakeDamage(damage * 10);
                }
                else {
                    enemy.GetBurned(damage);
                }
            }

        }else if(other.gameObject.GetComponent<Barrel>())
        {
            hitSomething = true;
            other.GetComponent<Barrel>().Explode();
            // Barrel hits do not stick: the arrow is destroyed at once after the explosion.
            Destroy(gameObject);
        }
        else if(other.gameObject.name == "Target"){
            audioSrc.PlayOneShot(arrowHitTwang);
            hitTarget(other.transform, true);
            ArrowPointer ap = FindObjectOfType<ArrowPointer>();
            ap.disableArrowInstructions();
            // On stage1 the tutorial hint is shown; on any other stage the tutorial is skipped.
            if (FindObjectOfType<ScoreManager>().stageName == "stage1")
            {
                ap.showHint();
            }
            else
            {
                ap.skipTutorial();
            }
            Destroy(gameObject, 1);
        }
        else if(other.gameObject.name.Contains("targetNext"))
        {
            hitTarget(other.transform, true);
        }
        else if(other.gameObject.name.Contains("powerup") && !hitSomething)
        {
            hitSomething = true;
            other.gameObject.GetComponent<PowerUp>().ActivatePowerUp();
            audioSrc.PlayOneShot(powerUpHit);
        }else if(other.gameObject.name.Contains("switch_system") && !hitSomething){
            // Switch hits count only while a game is in progress. The sound plays only if the
            // switch ends up activated.
            if (scoreManager.gameInProgress)
            {
                hitSomething = true;
                other.GetComponent<BuildingSwitch>().hitByArrow();
                if (other.GetComponent<BuildingSwitch>().activated)
                {
                    audioSrc.PlayOneShot(switchPushed);
                }
            }

        }
        else if (other.GetComponent<TowerTarget>() && !hitSomething)
        {
            hitSomething = true;
            other.GetComponent<TowerTarget>().hitTowerTarget();
            // Detaches the arrow from the bow or whatever held it; it is not parented to the tower
            // target.
            transform.parent = null;
            audioSrc.Stop();
            audioSrc.PlayOneShot(towerTargetHit);

        }
        else if (other.GetComponent<ThunderCloud>() && !hitSomething)
        {
            hitSomething = true;
            hitTarget(other.transform);
            other.GetComponent<ThunderCloud>().ActivateThunder();
        }
        else if(other.gameObject.name == "ground" || other.gameObject.name == "castle" ||
            other.gameObject.name == "rocks2" || other.gameObject.name == "rock" || other.gameObject.layer == LayerMask.NameToLayer("ArrowBounce"))
        {
            // Hard surfaces make the arrow play a break animation and spawn sparks without
            // sticking, then remove it after five seconds.
            if (hitSomething == false) { 
                hitSomething = true;
                anim.SetTrigger("HitBreak");

                GameObject newSpark = Instantiate(sparkEffect, transform.position, Quaternion.identity);
                Destroy(gameObject, 5);
            }
        }
        else if (other.gameObject.name == "other" || other.gameObject.name == "door" || 
            other.gameObject.name.Contains("woodenbox") || other.gameObject.name == "wood" || other.gameObject.layer == LayerMask.NameToLayer("ArrowStick"))
        {
            if (hitSomething == false)
            { 
                // Passing false leaves the arrow unparented, so it stays where it stopped instead
                // of moving with the object.
                hitTarget(other.transform, false);
            }
        }else if (other.gameObject.GetComponent<UpgradeTarget>())
        {
            hitTarget(other.transform, true);
            other.gameObject.GetComponent<UpgradeTarget>().tower.upgradeTower();

        }
        else if(other.gameObject.GetComponent<Tower>())
        {
            other.gameObject.GetComponent<Tower>().upgradeTarget();
        }

	}

	/// <summary>
	/// Shared ending for sticking hits. It marks the hit, plays the twang and optionally parents
	/// the arrow to the target. It then removes the collider and the Rigidbody and schedules
	/// destruction in five seconds.
	/// </summary>
	public void hitTarget(Transform parent, bool child = true)
	{
		hitSomething = true;
        anim.SetTrigger("HitTwang");
        audioSrc.PlayOneShot(arrowHitTwang);

		if (child)
		{
			transform.parent = parent;


		}
		GetComponent<BoxCollider>().enabled = false;
		// Removing the Rigidbody stops physics from moving the stuck arrow, and afterwards rb
		// compares equal to null for Update's check.
		Destroy(rb);
        Destroy(gameObject, 5);

	}

	/// <summary>
	/// Called by the bow on release. It turns physics on and sets a five-second lifetime, so an
	/// arrow that hits nothing is still removed.
	/// </summary>
	public void Fire(float speedMod)
	{
		rb.useGravity = true;
		rb.isKinematic = false;
		b_fire = true;
		arrow_speed *= speedMod;
		Destroy(gameObject, 5);
	}
}
