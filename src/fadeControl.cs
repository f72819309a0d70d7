/*
 * Waits for the main camera's VRCameraFade to report a finished fade. Three seconds later it loads
 * the "intro" scene asynchronously and stops this object's AudioSource once loading completes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using VRStandardAssets.Utils;

public class fadeControl : MonoBehaviour
{
    
    private VRCameraFade vc;
    void Start()
    {
        Debug.Log("Starting");
        vc = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<VRCameraFade>();
        
        // Each completed fade reported after Start begins another three-second wait and load.
        vc.OnFadeComplete += waitAndFadeOut;                
    }

    void waitAndFadeOut(){
        Debug.Log("called");
        StartCoroutine(waitPlease());
    }

    public IEnumerator waitPlease() {
        yield return new WaitForSeconds(3);
        AsyncOperation async = SceneManager.LoadSceneAsync("intro");
        while (!async.isDone) {
            yield return null;
        }

        GetComponent<AudioSource>().Stop();

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
