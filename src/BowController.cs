/*
 * Handles drawing and releasing the bow each frame. Pressing the mouse button or the Gear VR
 * trigger spawns the current arrow at fire_pos as a child of the bow. While the button is held,
 * curPull and speedMod grow until curPull reaches maxPull, driving the pull animation. On release,
 * the arrow's damage and launch force are computed from those values and the current wave, then
 * ArrowController.Fire is called and the pull resets. The arrow type is chosen from PowerUpManager
 * every frame, and resetBow clears a held arrow whenever the bow is enabled.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class BowController : MonoBehaviour {

    /// <summary>
    /// main var's:
    /// curPull = how much pull the user made when releasing
    /// speedMod = speed modifier based on the amount the user pulled
    /// ogSpeedMod = the original speedMod 1 = no increase
    /// maxPull = the maximum pull you can have before releasing as a float. Max = 1.5f
    /// holding = if the user is currently pulling back to hold
    /// </summary>
    public Transform fire_pos;
	public GameObject arrow_prefab;
    public GameObject normalArrow;
    GameObject arrow;
    public GameObject gameManager;
	public float speedMod, maxPull = 1.5f, curPull, ogSpeedMod, drift = 3;
	public bool holding = false;
    AudioSource audioSrc;
    public AudioClip drawArrow;
    public AudioClip releaseArrow;
    public GameObject arrowPtr;
    VRStandardAssets.Utils.Reticle reticle;
    ModeManager modeMgr;
    ScoreManager scoreMgr;
    public Animator anim;
    public Transform stringJoint;
    public GameObject shootEffect;
    public float damage;
    public float shootSpeed;
    public bool poweredUp; //used for headset and gamepad variable
    public float powerUpCD;
    float powerUpCDLeft;
    public Transform arrowNock;
    Vector3 ogArrowPos;
    float ogZ;
    public GameObject powerUpTimer;
    PowerUpManager powerUpManager;

    void Awake () {
		// The inspector value of speedMod is saved as the baseline that is restored after each
		// shot.
		ogSpeedMod = speedMod;
    }

    void Start () {
        reticle = FindObjectOfType<VRStandardAssets.Utils.Reticle>();
        audioSrc = GetComponent<AudioSource>();
        modeMgr = gameManager.GetComponent<ModeManager>();
        scoreMgr = gameManager.GetComponent<ScoreManager>();
        anim = GetComponent<Animator>();
        powerUpCDLeft = powerUpCD;
        powerUpManager = FindObjectOfType<PowerUpManager>();
        
	}

    private void OnEnable()
    {
        resetBow();
    }

    public void powerUp(GameObject powerArrow)
    {
        poweredUp = true;
        powerUpCDLeft = powerUpCD;
        arrow_prefab = powerArrow;
    }
	
	// Update is called once per frame
	void Update () {
        reticle.Hide();

        // PowerUpManager's state sets arrow_prefab every frame, so a prefab assigned by powerUp is
        // replaced on the next Update.
        if (powerUpManager.poweredUp)
        {
            arrow_prefab = powerUpManager.currentArrow;
        }
        else
        {
            arrow_prefab = normalArrow;
        }

        if (modeMgr.Archery && !holding)
        {
            // Mouse input counts only when the Gear VR controller is not connected and active, and
            // the trigger counts only when it is.
            if (!modeMgr.gearController.getConnectedAndActive() && Input.GetMouseButtonDown(0)
                || modeMgr.gearController.getConnectedAndActive() && OVRInput.GetDown(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.Active))
            {
                arrow = Instantiate(arrow_prefab, fire_pos.position, Quaternion.Euler(fire_pos.eulerAngles));
                holding = true;
                audioSrc.PlayOneShot(drawArrow);
                arrow.transform.parent = gameObject.transform;
                ogArrowPos = arrowNock.position;
                ogZ = arrow.transform.localPosition.z;
            }

        }
        if (holding)
		{
            // Pull grows at 1.4 per second and speedMod at 2 per second. Reaching maxPull 1.5
            // therefore takes about 1.07 seconds and adds about 2.14 to speedMod.
            if (curPull < maxPull)
            {
                curPull += Time.deltaTime * 1.4f;
                speedMod += Time.deltaTime * 2;
                if (arrow)
                {
                    Vector3 distance = ogArrowPos - arrowNock.position;
                    float mag = distance.magnitude;
                    arrow.transform.position = arrowNock.position;
                }
                // curPull is passed as the normalized time of the pull animation.
                anim.Play("pull", -1, curPull);
            }
            // A mouse release is ignored if DpadRight or DpadLeft is released in the same frame; a
            // trigger release always fires.
            if (Input.GetMouseButtonUp(0) && !OVRInput.GetUp(OVRInput.Button.DpadRight, OVRInput.Controller.Active)
                    && !OVRInput.GetUp(OVRInput.Button.DpadLeft, OVRInput.Controller.Active)
                || OVRInput.GetUp(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.Active))
            {
                Debug.Log(speedMod);

                audioSrc.Stop();
                GameObject shoot = Instantiate(shootEffect, fire_pos.position, Quaternion.Euler(fire_pos.eulerAngles.x, fire_pos.eulerAngles.y, fire_pos.eulerAngles.z));
                shoot.transform.parent = fire_pos;
                audioSrc.PlayOneShot(releaseArrow);
                anim.Play("release");
                
                arrow.transform.parent = null;

                holding = false;
                
                if (!arrow)
                    return;
                if (arrow.GetComponent<ArrowController>())
                {
                    
                    ArrowController arrowScript = arrow.GetComponent<ArrowController>();
                    Rigidbody rigArrow = arrow.GetComponent<Rigidbody>();

                    // Damage is base damage times speedMod times the square root of four times
                    // curPull, plus three times the wave squared. For example, base 10, speedMod
                    // 3, curPull 1 and wave 2 give 10 × 3 × 2 + 12 = 72, halved to 36 for fire
                    // arrows.
                    arrowScript.damage = 0;
                    arrowScript.damage += damage;
                    arrowScript.damage *= speedMod * Mathf.Sqrt(curPull * 4);
                    arrowScript.damage += Mathf.Pow(scoreMgr.waves, 2) * 3;
                    if(arrowScript.arrowType == "Fire")
                    {
                        arrowScript.damage /= 2;
                    }

                    // A pull above 0.2 adds a velocity change of (speedMod / 2) squared times
                    // shootSpeed along fire_pos. For example, speedMod 3 and shootSpeed 10 give a
                    // speed of 22.5.
                    if (curPull > 0.2f)
                    {
                        rigArrow.isKinematic = false;
                        rigArrow.useGravity = true;
                        rigArrow.AddForce(((speedMod/2 * (speedMod/2)) * fire_pos.transform.forward) * (shootSpeed), ForceMode.VelocityChange);
                        print("FORCE:" + ((speedMod / 2 * (speedMod / 2)) * fire_pos.transform.forward) * (shootSpeed));
                    }else if(curPull > 0.25f && curPull < 0.4)
                    {
                        rigArrow.isKinematic = false;
                        rigArrow.useGravity = true;
                        rigArrow.AddForce(fire_pos.transform.forward * 5, ForceMode.Impulse);
                        arrowScript.damage = 50;
                    }else
                    {
                        // A weak pull drops the arrow with a small impulse, a fixed damage of 10
                        // and a one-second lifetime.
                        rigArrow.isKinematic = false;
                        rigArrow.useGravity = true;
                        rigArrow.AddForce(fire_pos.transform.forward * 5, ForceMode.Impulse);
                        arrowScript.damage = 10;
                        Destroy(arrow, 1);
                    }
                    arrow.GetComponent<AudioSource>().Play();

                    
                    Debug.Log("damage: "+arrowScript.damage);

                    // speedMod and curPull return to their baselines right after the hand-off,
                    // ready for the next draw.
                    arrowScript.Fire(speedMod);
                    speedMod = ogSpeedMod;
                    curPull = 0;

                }


            }
		}
	}

    /// <summary>
    /// Runs on every enable. It destroys any arrow still on the string and returns the animation
    /// and the pull values to rest.
    /// </summary>
    public void resetBow()
    {
        if (arrow)
        {
            Destroy(arrow);
            arrow = null;
        }
        anim.Play("release");
        holding = false;
        speedMod = ogSpeedMod;
        curPull = 0;
    }

}
