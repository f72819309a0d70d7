using UnityEngine;

public class MovePlayerTo : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Sets the world position directly, with no interpolation or collision checks.
	/// </summary>
	public void MoveTo(Vector3 pos){
		transform.position = pos;
	}
}
