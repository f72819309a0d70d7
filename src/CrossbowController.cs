/*
 * Controls the crossbow. readyAgain spawns an arrow at fire_pos as a child of the bow, and a
 * release input in Update then calls fireArrow, which detaches the arrow, sets its damage and
 * launches it with physics. The arrow type is read from PowerUpManager every frame. readyToFire
 * ensures an arrow is launched only after readyAgain has loaded one, and fireArrow clears it
 * again.
 */
using UnityEngine;
using VRStandardAssets.Utils;
using UnityEngine.UI;

public class CrossbowController : MonoBehaviour {

    public Transform fire_pos;
    public GameObject arrow_prefab;
    public GameObject normalArrow;
    private GameObject arrow;
    public GameObject gameManager;
    public float speedMod;
    public float curPull;
    public float ogSpeedMod;
    public bool holding;
    private AudioSource audioSrc;

    public AudioClip drawArrow;
    public AudioClip releaseArrow;
    public GameObject arrowPtr;
    private Reticle reticle;

    private ModeManager modeMgr;
    private ScoreManager scoreMgr;

    public Animator anim;
	public float maxPull = 1.5f;
	public float drift = 3;

    public Transform stringJoint;
    public GameObject shootEffect;
    public float damage;
    public float shootSpeed;

    public bool poweredUp;
    public float powerUpCD;
    private float powerUpCDLeft;

    public Transform arrowNock;
    private Vector3 ogArrowPos;
    private float ogZ;

    private bool readyToFire;

    private PowerUpManager powerUpManager;
    private OVRGearVrController gearController;

    // Use this for initialization
    void Start () {
        reticle = FindObjectOfType<Reticle>();
        ogSpeedMod = speedMod;
        audioSrc = GetComponent<AudioSource>();
        modeMgr = gameManager.GetComponent<ModeManager>();
        scoreMgr = gameManager.GetComponent<ScoreManager>();
        anim = GetComponent<Animator>();
        powerUpCDLeft = powerUpCD;
        readyToFire = false;
        powerUpManager = FindObjectOfType<PowerUpManager>();
        gearController = FindObjectOfType<OVRGearVrController>();
    }
    private void OnEnable()
    {
        // Re-enabling the bow discards any loaded arrow, so firing needs a fresh readyAgain call.
        if (arrow)
        {
            Destroy(arrow);
            arrow = null;
            readyToFire = false;
        }
        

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
        // This is recomputed every frame, so a prefab set by powerUp lasts only until the next
        // Update. readyAgain spawns whatever this leaves.
        if (powerUpManager.poweredUp)
        {
            arrow_prefab = powerUpManager.currentArrow;
        }
        else
        {
            arrow_prefab = normalArrow;
        }

            // && binds tighter than ||. A mouse release counts only when gearController reports no
            // connected and active controller and no D-pad left or right release happens, while a
            // trigger release always counts.
            if (!gearController.getConnectedAndActive() && Input.GetMouseButtonUp(0) && !OVRInput.GetUp(OVRInput.Button.DpadRight, OVRInput.Controller.Active) && !OVRInput.GetUp(OVRInput.Button.DpadLeft, OVRInput.Controller.Active) || OVRInput.GetUp(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.Active))
            {
                if (readyToFire)
                {
                    fireArrow();
                }
                
            }
        }

    public void fireArrow()
    {
        audioSrc.Stop();
        GameObject se = Instantiate(shootEffect, fire_pos.position, Quaternion.Euler(fire_pos.eulerAngles.x, fire_pos.eulerAngles.y, fire_pos.eulerAngles.z));
        se.transform.parent = fire_pos;
        audioSrc.PlayOneShot(releaseArrow);
        anim.Play("release");
        // Unparenting lets the arrow fly independently of the bow's transform.
        arrow.transform.parent = null;
        arrow.GetComponent<AudioSource>().Play();
        // Without an ArrowController the arrow is detached but gets no force, yet readyToFire is
        // still cleared.
        if (arrow.GetComponent<ArrowController>())
        {
            ArrowController ac = arrow.GetComponent<ArrowController>();
            Rigidbody rigArrow = arrow.GetComponent<Rigidbody>();
            ac.damage = 0;
            ac.damage += damage;
            // Damage grows with the square of the wave count. Damage 10 at wave 3 gives 10 + 9*3 =
            // 37, and a Fire arrow halves that to 18.5.
            ac.damage += Mathf.Pow(scoreMgr.waves,2) * 3;
            if (ac.arrowType == "Fire")
            {
                ac.damage /= 2;
            }
            rigArrow.isKinematic = false;
            rigArrow.useGravity = true;

            // VelocityChange adds shootSpeed directly as velocity, ignoring the arrow's mass.
            rigArrow.AddForce(arrow.transform.forward * shootSpeed, ForceMode.VelocityChange);
            print("FORCE:" + (fire_pos.transform.forward * shootSpeed));
            arrow.GetComponent<AudioSource>().Play();

            Debug.Log("damage: " + ac.damage);
            Vector3 randomSpin = Vector3.zero;
            ac.Fire(speedMod);
            speedMod = ogSpeedMod;
            curPull = 0;
        }
            readyToFire = false;
    }

    public void readyAgain()
    {
        readyToFire = true;
        arrow = Instantiate(arrow_prefab, fire_pos.position, Quaternion.Euler(fire_pos.eulerAngles));
        arrow.transform.parent = gameObject.transform;
        // Scale is set after parenting, so it is relative to the bow's scale.
        arrow.transform.localScale = new Vector3(.295f, .192f, .324f);
    }

    public void resetBow()
    {
        

        // Resets the draw state without firing. readyToFire and any loaded arrow are left
        // unchanged.
        anim.Play("release");
        holding = false;
        speedMod = ogSpeedMod;
        curPull = 0;
    }

  
}
