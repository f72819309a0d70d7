using UnityEngine;

public class ActivateEndless : MonoBehaviour {
    
    public bool endless;
		
    // Use this for initialization
    void Start () {
        // Writes a static flag, so the choice outlives this scene until another component
        // overwrites it.
        MenuManager.endlessMode = endless;
	}
	
    // Update is called once per frame
	void Update () {
  
    }
}
