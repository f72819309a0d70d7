/*
 * Plays this object's AudioSource after delay seconds. One second later it fades the camera, loads
 * the "menu" scene asynchronously, and stops the audio once loading finishes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using VRStandardAssets.Utils;

public class WaitPlayAudio : MonoBehaviour
{
    public float delay;
    // Start is called before the first frame update
    void Start()
    {
        

        StartCoroutine(waitAudio(delay));
    }


    IEnumerator waitAudio(float delay){

		yield return new WaitForSeconds(delay);
		
		GetComponent<AudioSource>().Play();
		StartCoroutine(loadNextScene());
    }

	 IEnumerator loadNextScene(){
        yield return new WaitForSeconds(1);
            FindObjectOfType<VRCameraFade>().FadeOut(true);

            

            AsyncOperation async = SceneManager.LoadSceneAsync("menu");
        // Yields every frame until the load reports done, so Stop runs only after the scene
        // switch.
        while (!async.isDone) {
            yield return null;
            }
            GetComponent<AudioSource>().Stop();

    }
}
