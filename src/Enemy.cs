/*
 * Runs one enemy from spawn to death. It walks the children of pathGO one by one, then claims a
 * free spot under finalSpots and attacks the tower from there, while towers deal damage and apply
 * slow, freeze, burn and goop effects to it. Start registers it with EnemyManager, picks its path
 * and scales its health by the wave count. Update moves it, runs the effect timers and calls
 * GetNextPathNode each time it reaches its target. TakeDamage marks it dead the first time health
 * drops to zero; Die then pays out, frees the claimed spot, may drop a power-up and destroys the
 * object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Enemy : MonoBehaviour {
	public float speed = 5f;
	public float health = 1f; 
	/// <summary>
	/// Added once per wave in Start; for example health 1, growth 1 and wave 4 give 5.
	/// </summary>
	public float healthGrowth = 1f;
	public int enemyDamage = 5;
	public int moneyValue = 1;

	public GameObject pathGO;
	private Transform targetPathNode;
	public Transform finalSpots;
	/// <summary>
	/// Set once the path nodes run out and a final spot is claimed; the next call to
	/// GetNextPathNode starts the attack.
	/// </summary>
	private bool goingToFinal;
	/// <summary>
	/// Index of the next child of pathGO to target, advanced each time one is taken.
	/// </summary>
	private int pathNodeIndex;
	/// <summary>
	/// The final spot this enemy holds; Die releases it so another enemy can claim it.
	/// </summary>
	private PathNode occupiedPathNode;

	public int difficulty;

	/// <summary>
	/// Captured in Start, which runs after the spawner applies its speed multiplier, so both values
	/// include that multiplier; a speed of 5 gives a slow speed of 3.
	/// </summary>
	private float normspeed;
	private float slowspeed;
	public float slowedCD = 1f;
	private float slowedTimer = 1f;

	public GameObject deathPrefab;
	public GameObject coinParticle;
	public GameObject coinParticleLess;

	/// <summary>
	/// Health after wave scaling, kept as the denominator for the health bar fill.
	/// </summary>
	private float totalHealth;
	public Image hpBarFill;
	public GameObject hpBarRoot;
	public Material hpRed;
	public Material hpYellow;

	private bool slowed;
	private bool gooped;

	private bool frozen;
	public GameObject frozenPrefab;
	public float frozenCD = 0.5f;
	private float frozenCDLeft = 0.5f;

	public bool burning;
	private float burnDamage;
	/// <summary>
	/// Burn ticks counted toward the ten that end a burn.
	/// </summary>
	private int burnCount;
	private float burnCD = 0.2f;
	/// <summary>
	/// The first tick of the first burn comes after 0.1 s; every later tick waits burnCD, 0.2 s.
	/// </summary>
	private float burnCDLeft = 0.1f;
	public GameObject burningParticle;
	private float burnRecoverCD = 0.5f;
	private float burnRecoverCDLeft = 0.5f;
	/// <summary>
	/// Stays true for burnRecoverCD seconds after a burn's tenth tick.
	/// </summary>
	public bool recentlyBurned;
	/// <summary>
	/// Only the latest burn particle is kept here; it is destroyed when health reaches zero.
	/// </summary>
	private GameObject burn;

	public GameObject powerUpFire;
	public GameObject powerUpIce;
	public GameObject powerUpHealth;
	public AudioClip powerUpClip;

	public GameObject animatedBody;
	private Animator anim;
	private Animation animationEnemy;
	public Transform animRoot;

	public bool dead;
	/// <summary>
	/// Counts up once dead; Update forces Die after maxTimeDead seconds even if no death animation
	/// event fires.
	/// </summary>
	private float deadTimer;
	/// <summary>
	/// Once true, Update stops moving the enemy and stops asking for new nodes.
	/// </summary>
	private bool attacking;
	public float attackingCD;
	private float attackingCDLeft;
	/// <summary>
	/// When set, Update deals damage every attackingCD seconds itself instead of waiting for an
	/// animation event.
	/// </summary>
	public bool attackWithCode;
	public bool gameOver;

	private AudioSource audioSrc;
	public AudioClip dying;
	public AudioClip onhit;
	public AudioClip attackNoise;

	private ScoreManager sm;
	private ShowUniversalMenu uniMenu;

	public HashSet<Tower> lightningTowers = new HashSet<Tower> ();
	public GameObject lightningPrefab;

	private EnemyManager enemyManager;
	public float maxTimeDead = 2f;

	// Use this for initialization
	void Start () {
		attackingCDLeft = attackingCD;
		slowedTimer = slowedCD;

		enemyManager = FindObjectOfType<EnemyManager>();
		enemyManager.addEnemy (this);
		sm = FindObjectOfType<ScoreManager> ();
		uniMenu = FindObjectOfType<ShowUniversalMenu> ();

		// Child 2 is the model, and its name picks the path and animations. Small and stealth
		// goblins always take JukePath; others keep a path set by the spawner and fall back to
		// "Path".
		if (this.transform.GetChild (2).gameObject.name == "Goblin_small" || this.transform.GetChild (2).gameObject.name == "Goblin_stealth") {
			pathGO = GameObject.Find ("JukePath");
		} else {
			if (pathGO == null) {
				pathGO = GameObject.Find ("Path");
			}
		}

		// A child 1 named with "bird" overrides any earlier choice.
		if (this.transform.GetChild (1).gameObject.name.Contains ("bird")) {
			pathGO = GameObject.Find ("FlyingPath"); //SKETCHY
		}
		finalSpots = enemyManager.finalSpots;

		// Scaled before totalHealth is taken, so the bar starts full.
		health += healthGrowth * sm.waves;
		totalHealth = health;
		normspeed = speed;
		slowspeed = speed * 0.6f;


		// Animator models are driven by triggers; legacy Animation models get events added to
		// shared clips.
		if (animatedBody.GetComponent<Animator> ()) {
			anim = animatedBody.GetComponent<Animator> ();
			if (this.transform.GetChild (2).gameObject.name == "Goblin_rouge") {
				Debug.Log ("make em WALK!");
				anim.SetTrigger ("Walk");
			}
			if (this.transform.GetChild (2).gameObject.name == "Goblin_orange") {
				anim.SetTrigger ("Run");
			}
		} else if (animatedBody.GetComponent<Animation> ()) {
			animationEnemy = animatedBody.GetComponent<Animation> ();

			if (this.transform.GetChild (2).gameObject.name == "cyclop_soldier") {
				// The two Footstep events, at 0.15 s and 0.6 s into the Walk clip, call Footstep
				// on the model's scripts, such as EnemyAnimations.
				animationEnemy ["Walk"].speed = .3f; //pretty good -- 0.2 too slow

				AnimationEvent footstepOne = new AnimationEvent ();
				footstepOne.functionName = "Footstep";
				footstepOne.time = 0.6f;

				AnimationEvent footstepTwo = new AnimationEvent ();
				footstepTwo.functionName = "Footstep";
				footstepTwo.time = 0.15f; //sketchy b/c the speed changes
				

				// The clip is shared by every cyclops, so its footsteps are added once.
				if (!System.Array.Exists (animationEnemy.GetClip ("Walk").events, e => e.functionName == "Footstep")) {
					animationEnemy.GetClip ("Walk").AddEvent (footstepOne);
					animationEnemy.GetClip ("Walk").AddEvent (footstepTwo);
				}
			}
		}

		audioSrc = transform.GetComponent<AudioSource> ();
	}

	public void getShockedAndDie() {
		// Deals 700 damage through the normal path, so the enemy dies only if its health is 700 or
		// less.
		GameObject shock = Instantiate (lightningPrefab, transform);
		shock.transform.localPosition = new Vector3 (0, 0, 0);
		TakeDamage (700);
	}

	/// <summary>
	/// Picks the next target: the next path child, then a free final spot, and once there, no
	/// target and the start of the attack.
	/// </summary>
	void GetNextPathNode() {

		if (goingToFinal) {
			
			// With no target and attacking true, Update never calls this method again unless
			// InvadeCastle resets it.
			targetPathNode = null;

			if (gameObject.name.Contains ("Boss")) {
				transform.position = transform.position + new Vector3 (0, 0f, 3.7f);
			} else if (gameObject.name.Contains ("Bird")) {
				transform.position = transform.position + new Vector3 (0, 0f, 1f);
			}

			if (!attacking) {
                if (anim) { //FORE attack 
                    anim.SetTrigger("Attack");
                    Debug.Log("Attacking tower");
                } else if (animationEnemy) {
                    AnimationEvent attack = new AnimationEvent();
                    // The DamageTower event fires 0.3 s into the Attack clip and reaches
                    // DamageTower through EnemyAnimations.
                    attack.time = 0.3f;
                    attack.functionName = "DamageTower";

                    animationEnemy.CrossFade("Attack");

                    // The clip is shared by every enemy of the type, so the event is added once.
                    if (!System.Array.Exists(animationEnemy.GetClip("Attack").events, e => e.functionName == "DamageTower"))
                        animationEnemy.GetClip("Attack").AddEvent(attack);
                }

                attacking = true;
			}

		} else {
			if (pathNodeIndex < pathGO.transform.childCount) {
				targetPathNode = pathGO.transform.GetChild (pathNodeIndex);
				print (targetPathNode.ToString ());
				pathNodeIndex++;
			} else { //end of nodes
				// Only after InvadeCastle: reaching the end of GameOverNodes removes the enemy 5 s
				// later.
				if (gameOver) {
					Destroy (gameObject, 5f);
				}

				// Linear scan for the first unoccupied spot; with spots 0 and 1 taken it claims 2.
				// If every spot is taken, the scan stops on the last one and the enemy shares it.
				int nodeNum = 0;
				targetPathNode = finalSpots.GetChild (nodeNum);

				while (targetPathNode.GetComponent<PathNode> ().occupied && nodeNum < finalSpots.childCount) {
					nodeNum++;
					if (nodeNum < finalSpots.childCount) {
						targetPathNode = finalSpots.GetChild (nodeNum);
					}
				}

				targetPathNode.GetComponent<PathNode> ().occupied = true;
				occupiedPathNode = targetPathNode.GetComponent<PathNode> ();
				goingToFinal = true;
			}
		}
	}

	void updateHP (float damage) {
		if (health <= 0) {
			hpBarRoot.SetActive (false);
		} else {
			// For example, 3 of 10 health fills the bar to 0.3. The colour only moves toward red,
			// and exactly 30% changes neither colour.
			hpBarFill.fillAmount = (health / totalHealth);
			if (health < totalHealth * 0.5 && health > totalHealth * 0.3) {
				hpBarFill.color = Color.yellow;
			} else if (health < totalHealth * 0.3) {
				hpBarFill.color = Color.red;
			}
		}
	}

	// Update is called once per frame
	void Update () {
		// Pausing also stops every effect timer, since they all tick below.
		if (uniMenu.paused) {
			return;
		}

		if (!attacking && targetPathNode == null) {
			GetNextPathNode ();
			// Still null when the enemy has just started attacking, so this frame does nothing
			// more.
			if (targetPathNode == null) {
				return;
			}
		}

		if (attacking && attackWithCode) {
			attackingCDLeft -= Time.deltaTime;
			if (attackingCDLeft < 0 && !dead) {
				if (anim) anim.SetTrigger ("Attack");
				attackingCDLeft = attackingCD;
				DamageTower ();
			}
		}


		if (slowed) {
			// Reapplied every frame. When the slow ends, gooped is cleared, so the next goop hit
			// deals damage again.
			speed = slowspeed;

			slowedTimer -= Time.deltaTime;
			if (slowedTimer <= 0) {
				slowedTimer = slowedCD;
				slowed = false;
				gooped = false;
				speed = normspeed;
			}
		}

		// Handled after the slow, so a freeze wins within the frame. When the freeze ends, speed
		// returns to normal, and a slow still running sets it back the next frame.
		if (frozen) {
			speed = 0;

			frozenCDLeft -= Time.deltaTime;
			if (anim) anim.speed = 0;

			if (frozenCDLeft <= 0) {
				frozenCDLeft = frozenCD;
				frozen = false;
				speed = normspeed;
				if (anim) anim.speed = 1;
			}
		}

		if (burning) {
			burnCDLeft -= Time.deltaTime;

			// For example, burnDamage 2 over ten ticks deals 20 in all.
			if (burnCDLeft <= 0) {
				burnCount++;
				TakeDamage(burnDamage);

				burnCDLeft = burnCD;
				if (burnCount >= 10) {
					burning = false;
					recentlyBurned = true;
					burnCount = 0;
				}
			}
		}

		if (recentlyBurned) {
			burnRecoverCDLeft -= Time.deltaTime;
			if (burnRecoverCDLeft <= 0) {
				recentlyBurned = false;
				burnRecoverCDLeft = burnRecoverCD;
			}
		}

		if (dead) {
			deadTimer += Time.deltaTime;
		}
		// Reaching the node sets the target to null, so the next frame fetches another; dead
		// enemies stop moving but keep this check.
		if (deadTimer > maxTimeDead) {
			Die ();
		}

		if (!attacking) {
			Vector3 dir = targetPathNode.position - this.transform.localPosition;
			// For example, speed 5 and a frame of 0.02 s give a step of 0.1; any closer than that
			// counts as arrival.
			float distThisFrame = speed * Time.deltaTime;

			if (dir.magnitude <= distThisFrame) {
				targetPathNode = null; //we're there
			} else if (!dead) { 
				transform.Translate (dir.normalized * distThisFrame, Space.World);
				Quaternion targetRot = Quaternion.LookRotation(dir);
				this.transform.rotation = Quaternion.Lerp(transform.rotation, targetRot, Time.deltaTime*5.0f);
			}
		}
	}

	/// <summary>
	/// Reached from the code attack timer in Update or from the DamageTower animation event.
	/// </summary>
	public void DamageTower() {
		audioSrc.PlayOneShot(attackNoise, .8f);

		sm.TakeDamage (enemyDamage);
	}

	public void Attack() {
		Debug.Log ("enemy called attack trigger");
		// Uses the Animator, so it is meant for Animator models.
		anim.SetTrigger ("Attack");
	}

	public void GetHitByArrow(float damage) {
		// A lethal arrow on a living enemy pays moneyValue here, and Die pays it again.
		if (health - damage > 0) {
			audioSrc.PlayOneShot(onhit, .3f);
		} else if (!dead) {
            Instantiate (coinParticle, transform.position + new Vector3(0, 1, 0), Quaternion.Euler (-90f, 0f, 0f));
            sm.increaseMoney (moneyValue);
		}

		GetHit (damage);

	}

	/// <summary>
	/// A hit that isn't lethal plays the hit reaction, then queues the gait back: Run for spiders
	/// and orange goblins, Walk at 0.3 speed for the cyclops, plain Walk otherwise.
	/// </summary>
	public void GetHit(float damage) {
		// sound effect
		audioSrc.Play();

		if (health - damage > 0) {
			if (anim) {
				anim.SetTrigger ("Get Hit");
			} else if (animationEnemy) {
				if (transform.GetChild (2).gameObject.name == "SPIDER") {
					animationEnemy ["Get Hit"].speed = 3;
					
				}
				animationEnemy.CrossFade ("Get Hit", 0.5f);
				if (transform.GetChild (2).gameObject.name == "SPIDER" || transform.GetChild (2).gameObject.name == "Goblin_orange") {
					animationEnemy.PlayQueued ("Run");
				} else if (transform.GetChild (2).gameObject.name == "cyclop_soldier") {
					Debug.Log ("slow down the walk animation");
					animationEnemy ["Walk"].speed = 0.3f;
					animationEnemy.CrossFadeQueued ("Walk");
				} else {
					animationEnemy.PlayQueued ("Walk");
				}
			}
		}

		TakeDamage (damage);
	}

	/// <summary>
	/// Goop damage lands only on the first hit until the slow wears off; later hits only renew the
	/// slow. A golem, never slowed, takes it on every hit.
	/// </summary>
	public void GetGooped(float damage) {
		if (!gooped) {
			TakeDamage (damage);
		}
		GetSlowed ();
		gooped = slowed;
	}

	public void GetSlowed() {
		// Golems are never slowed. A call while already slowed changes nothing, and the timer
		// keeps running.
		if (transform.GetChild(2).gameObject.name != "golem" && !slowed) {
			slowed = true;
		}

	}

	public void GetFrozen() {
		// Bosses are never frozen, and a call while already frozen neither restarts the timer nor
		// spawns another effect.
		if (!gameObject.name.Contains("Boss") && !frozen) {
			frozen = true;
			Instantiate (frozenPrefab, transform.GetChild (2).position + new Vector3 (0, 1.8f, 0), Quaternion.identity);
		}
	}

	/// <summary>
	/// Each call resets the damage per tick but not burnCount, so a burn that restarts mid-way
	/// stops after the ticks left.
	/// </summary>
	public void GetBurned(float fireDamage) {
		burning = true;
		burnDamage = fireDamage;

		if (transform.GetChild (2).gameObject.name == "golem") {
			// With fireDamage 2, golems take 10 per tick and small goblins take 0.4.
			burnDamage *= 5;
		} else if (transform.GetChild(2).gameObject.name == "Goblin_small") {
			burnDamage /= 5;
		}

		burn = Instantiate (burningParticle, transform.position + new Vector3 (0, 2.5f, 0), Quaternion.identity); 
		burn.transform.parent = animRoot;
	}

	public void TakeDamage(float damage) {
		// Health keeps dropping after death, but the bar and the death branch below run only while
		// alive.
		health -= damage;
		if (!dead) {
			updateHP (damage);
		}

		if (health <= 0 && !dead) {
			lightningTowers.Clear ();
			Destroy (burn);
			if (anim) {
				anim.SetTrigger ("Die");
			} else if (animationEnemy) {
				AnimationEvent die = new AnimationEvent ();

				// Sets when the Die event fires in the Death clip: 0.9 s for the demon and golem,
				// 1.2 s for the cyclops, 1.7 s for the rest.
				if (transform.GetChild (2).gameObject.name == "demon" || transform.GetChild (2).gameObject.name == "golem") {
					die.time = 0.9f;
				} else if (transform.GetChild (2).gameObject.name == "cyclop_soldier") {
					die.time = 1.2f;
				} else {
					die.time = 1.7f; 
				}

				die.functionName = "Die";
				animationEnemy ["Death"].speed = 1f;

				animationEnemy.CrossFade("Death");


				if (!System.Array.Exists (animationEnemy.GetClip ("Death").events, e => e.functionName == "Die"))
					animationEnemy.GetClip ("Death").AddEvent (die);


			}
			dead = true;
			// Turns off its own box collider, and the box collider of child 0's first child if
			// there is one.
			GetComponent<BoxCollider> ().enabled = false;
			if (transform.GetChild (0).childCount > 0) {
				transform.GetChild (0).GetChild (0).GetComponent<BoxCollider> ().enabled = false;
			}

			audioSrc.PlayOneShot(dying, 0.8f);
			Debug.Log ("ENEMY DIE");
		}
	}

	public void InvadeCastle() {
		// Only an enemy with no target, such as one attacking, switches to GameOverNodes; one
		// still walking keeps its path. gameOver makes the end of the path destroy it.
		goingToFinal = false;
		if (targetPathNode == null) {
			pathGO = GameObject.Find ("GameOverNodes");
			targetPathNode = pathGO.transform.GetChild (0);

			pathNodeIndex = 0;
		}
		attacking = false;
	    if (anim) anim.SetTrigger ("Walk");
		gameOver = true;
	}

	public void Die() {

		Debug.Log ("enemy called dead");


		// Frees the spot first, so a waiting enemy can claim it.
		if (occupiedPathNode != null) {
			occupiedPathNode.occupied = false;
		}

		sm.increaseMoney(moneyValue);
		sm.EnemiesDead ++;

		enemyManager.removeEnemy(this);

		Instantiate(deathPrefab, transform.position, Quaternion.Euler(-90f, 0f, 0f));
		Instantiate (coinParticleLess, transform.position + new Vector3(0, 1, 0), Quaternion.Euler (-90f, 0f, 0f));


		// Gives 0 to 18, so 10, 11 and 12 each have a 1 in 19 chance. While a power-up is spawned
		// or active, the forced 0 means no drop.
		int randValue = Random.Range (0, 19);

		bool poweredUp = false;
		poweredUp = FindObjectOfType<ModeManager> ().powerUpSpawned || FindObjectOfType<PowerUpManager>().poweredUp;
		if (poweredUp) {
			randValue = 0;
		}

		if (randValue == 10) {
			spawnPowerUp(powerUpFire);
		} else if (randValue == 11) {
			spawnPowerUp (powerUpIce);
		} else if (randValue == 12) {
			// A health drop is given only when the tower is damaged; otherwise ice is given.
			if (sm.towerHealth < sm.totalHealth) {
				spawnPowerUp (powerUpHealth);
			} else {
				spawnPowerUp (powerUpIce);
			}
		}

		Destroy(gameObject);
	}

	private void spawnPowerUp(GameObject prefab) {
		audioSrc.PlayOneShot (powerUpClip);

		Instantiate (prefab, transform.position + new Vector3 (0f, 7f, 0f), Quaternion.identity);
		//stop spawning more power-ups
		FindObjectOfType<ModeManager> ().powerUpSpawned = true;
	}
}
