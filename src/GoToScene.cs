/*
 * Loads sceneName when this object's VRInteractiveItem is clicked, or by itself after delay when
 * loadStraight is set. It shows an optional loading screen, fades the camera out, and can set
 * MenuManager's endless flag before loading the scene asynchronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRStandardAssets.Utils;
using UnityEngine.SceneManagement;

public class GoToScene : MonoBehaviour {

	private VRInteractiveItem m_InteractiveItem;

	public string sceneName;
	public bool loadStraight;
	public float delay;

	public bool affectEndless;
	public bool endless;

	public GameObject loadingScreen;
	//don't forget VRCameraFade on camera


	void OnEnable() {
		m_InteractiveItem = GetComponent<VRInteractiveItem> ();

		// Without a VRInteractiveItem, the scene loads only through loadStraight.
		if (m_InteractiveItem != null) {
			m_InteractiveItem.OnClick += loadScene;
		}
	}

	void OnDisable() {
		if (m_InteractiveItem != null) {
			m_InteractiveItem.OnClick -= loadScene;
		}
	}

	private void loadScene() {
		if (loadingScreen != null) {
			loadingScreen.SetActive (true);
		}

		// Loading the network scene logs a duel launch if an AnalyticsManager exists.
		if (sceneName == "NetScene") {
			AnalyticsManager am = FindObjectOfType<AnalyticsManager> ();
			if (am != null) {
				am.LogStageLaunched ("multiplayerDuel", false);
			}
		}

		if (FindObjectOfType<VRCameraFade> () != null) {
			StartCoroutine (FindObjectOfType<VRCameraFade> ().BeginFadeOut(false));
		}
		StartCoroutine (loadNextScene ());
	}

	// Use this for initialization
	void Start () {
		if (loadStraight) {
			StartCoroutine (loadNextScene ());
		}
	}

	IEnumerator loadNextScene() {
        // Set before any wait, so the next scene reads the chosen mode.
        if (affectEndless) {
	        MenuManager.endlessMode = endless;
		}

        // Only the automatic load waits; a click loads at once.
        if (loadStraight) {
	        yield return new WaitForSeconds (delay);
        }

        
		FindObjectOfType<VRCameraFade> ().FadeOut (true);
		AsyncOperation async = SceneManager.LoadSceneAsync (sceneName);
        // The coroutine ends once the new scene has finished loading.
        while(!async.isDone) {
            yield return null;
        }
	}
}
