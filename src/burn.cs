using UnityEngine;

public class Burn : MonoBehaviour {

    private float fireDamage;
	// Use this for initialization
	void Start () {
        fireDamage = 10.0f;
	}

    /// <summary>
    /// Each particle that hits an Enemy-tagged object applies 10 burn, so that object must carry an
    /// Enemy component.
    /// </summary>
    void OnParticleCollision(GameObject other)
    {
        if (other.tag == "Enemy")
        {
            other.GetComponent<Enemy>().GetBurned(fireDamage);
        }
    }
    // Update is called once per frame
    void Update () {
	
	}
}
