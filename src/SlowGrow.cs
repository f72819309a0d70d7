using UnityEngine;

public class SlowGrow : MonoBehaviour {

    public float growth;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Only x and y grow; z keeps its scale.
        transform.localScale += new Vector3( growth * Time.deltaTime, growth* Time.deltaTime);
	}
}
