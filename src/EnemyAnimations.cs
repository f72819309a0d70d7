/*
 * Sits on the animated model, so animation events from its clips land here and are passed to the
 * parent's Enemy, or play a sound.
 */
using UnityEngine;

public class EnemyAnimations : MonoBehaviour {
	private Enemy enemyComp;
	private AudioSource audioSrc;
    public AudioClip attackHit;

	// Use this for initialization
	void Start () {
		// The parent object must hold the Enemy component.
		enemyComp = transform.parent.gameObject.GetComponent<Enemy>();
		audioSrc = GetComponent<AudioSource> ();
	}

	public void Die() {
		Debug.Log ("Animation calls Die");
		enemyComp.Die ();	
	}

	public void DamageTower() {
		Debug.Log ("damaging tower");
		enemyComp.DamageTower();
	}

	public void Attack() {
		Debug.Log ("attack again");
        audioSrc.PlayOneShot(attackHit, .8f);
		
		enemyComp.Attack ();
	}

	public void Footstep() {
		Debug.Log ("footstep");
		audioSrc.Play ();
	}

	// Update is called once per frame
	void Update () {
		
	}
}
