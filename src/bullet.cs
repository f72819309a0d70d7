using UnityEngine;

/// <summary>
/// Projectile that homes on its target. With radius 0 it hits only the target; otherwise it damages
/// every Enemy inside the radius.
/// </summary>
public class Bullet : MonoBehaviour {

    public Transform target;
    public float speed = 15f;
    public float damage = 1f;
    public float radius = 0f;
    public string bulletType = "";
    public bool sendParticles;
    public GameObject cannonExplode;
    public GameObject goopPlacement;
    public float flightDuration;
    public float gravity;
    public float elapsed_time = 0.0f;
    public float Vx; //Horizontal component of the velocity vector
    public float Vy; //Vertical component of the velocity vector
    public float fireDamage;

    public AudioClip hitSound;
    private AudioSource audioSrc;
    private bool playedSound;
    private bool hitEnemy;

    // Use this for initialization
    void Start () {

        audioSrc = GetComponent<AudioSource>();
        if (bulletType == "fire")
        {
            // Fire bullets burn for a tenth of their hit damage, e.g. damage 30 gives 3.
            fireDamage = damage / 10;
        }
    }

    // Update is called once per frame
    void Update () {
        //If the target doesn't exist anymore, destroy this
        if (this.target == null)
        {
            Destroy(this.gameObject);
            return;
        }
        //Calculate the correct distance
        Vector3 dir = target.position - transform.localPosition;
        float distThisFrame = speed * Time.deltaTime;
        if (dir.magnitude <= distThisFrame)
        {
            //This means we are done and hit the target, forget the movement and take damage
            BulletHit();
        }
        else
        {
            //Parabola attempt:
            transform.Translate(dir.normalized * distThisFrame, Space.World);//This is our top-down movement
            // The vertical lift 1 - 4t² is positive until t = 0.5 s and negative after that, so
            // the bullet rises and then drops.
            transform.Translate(0, (1 - 4 * elapsed_time*elapsed_time) * Time.deltaTime, 0);//This lifts the bullet up for a parabolic effect
            elapsed_time = elapsed_time + Time.deltaTime;

            //Let the bullet rotate
            Quaternion goalRotation = Quaternion.LookRotation(dir);
            // A lerp factor of deltaTime*20 turns most of the way each frame, e.g. about a third
            // of the way at 60 fps.
            transform.rotation = Quaternion.Lerp(transform.rotation, goalRotation, Time.deltaTime * 20.0f);
        }
    }

    void OnCollisionEnter(Collision other)
    { //Check what you hit
        //If it's an enemy, then make it take damage and destroy yourself
        if (other.gameObject.tag == "Enemy")
        {
            BulletHit();
        }
    }

    void BulletHit()
	{
        // Hidden at once, but the object lives one more second so the hit sound can finish.
        if (GetComponent<Renderer>())
        {
            GetComponent<Renderer>().enabled = false;
        }
        // Stops the distance check and OnCollisionEnter from both applying damage.
        if (hitEnemy) return;
        hitEnemy = true;
        print("bullet hit");
        if (!playedSound)
        {
            audioSrc.PlayOneShot(hitSound);
            playedSound = true;
        }
        //If it's a single target
		if (this.radius == 0)
        {
            if (this.target == null)
            {
                print("no target???");
                return;//if for some reason target doesn't exist
            }
            if (bulletType == "goop") {
                target.GetComponentInParent<Enemy>().GetSlowed();
                GameObject gm = Instantiate(goopPlacement, target.parent.position, Quaternion.Euler(new Vector3(0.0f, 0.0f, -54.52f)));
                Goop script = gm.GetComponent<Goop>();
                script.damage = damage/3;
            }
            // The target's parent must have at least two children. An enemy whose second child is
            // "Goblin_small" takes half damage.
            if (target.parent.GetChild(1).gameObject.name == "Goblin_small")
            {
                target.GetComponentInParent<Enemy>().GetHit(damage*.5f);
            }
            else
            {
                target.GetComponentInParent<Enemy>().GetHit(damage);
            }

            if (bulletType == "fire")
            {
                target.GetComponentInParent<Enemy>().GetBurned(fireDamage);
            }
            if (bulletType == "snow")
            {
                target.GetComponentInParent<Enemy>().GetSlowed();
            }
            if (bulletType == "icicle")
            {
                target.GetComponentInParent<Enemy>().GetFrozen();
            }
	    }
        //If it's an aoe
        else
        {
            GameObject go = Instantiate(cannonExplode, this.gameObject.transform.position, Quaternion.Euler(-90, 0, 0));
            // Parented to the target so the explosion moves with it.
            go.transform.parent = target;

            //Get an array of all thecolliders in the given radius
            Collider[] cols = Physics.OverlapSphere(transform.position, radius);
            foreach (Collider c in cols)
            {
                //Take away health if it's an enemy
                Enemy e = c.GetComponent<Enemy>();
                if (e != null)
                {
                    float hitDamage = damage;
                    // Enemies whose second child is named "golem" take double area damage.
                    if (e.transform.GetChild(1).gameObject.name == "golem")
                    {
                        hitDamage *= 2;
                    }
                    e.TakeDamage(hitDamage);
                }
            }
        }
        Destroy(this.gameObject,1);
	}
}
