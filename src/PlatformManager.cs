using UnityEngine;

public class PlatformManager : MonoBehaviour {
    

    // Use this for initialization
    void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
        
	}

    //now in Platform Initialize
}
