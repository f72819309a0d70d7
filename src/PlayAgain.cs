/*
 * Loads the scene named by sceneName when this item is clicked or something collides with it. It
 * shows a loading screen and fades the VR camera out if a fade component exists. Time scale is set
 * back to 1 before loading, so the new scene does not start with time stopped or slowed from a
 * pause.
 */
using UnityEngine;
using VRStandardAssets.Utils;
using System.Collections;
using UnityEngine.SceneManagement;

public class PlayAgain : MonoBehaviour {
    [SerializeField] private VRInteractiveItem m_InteractiveItem;
    AudioSource audioSrc;
    public GameObject loadingScreen;
    public string sceneName;
    void OnEnable()
    {
        //sometimes m_InteractiveItem is destroyed.. causing error nullref
        if (m_InteractiveItem != null) {
            m_InteractiveItem.OnClick += playAgain;
            }
    }

    void OnDisable()
    {
        //sometimes m_InteractiveItem is destroyed.. causing error nullref
        if (m_InteractiveItem != null) {
            m_InteractiveItem.OnClick -= playAgain;
            }
    }

    void playAgain ()
    {
        loadingScreen.SetActive(true);
        if (m_InteractiveItem != null) {
            m_InteractiveItem.activated = false;
            }

        if (FindObjectOfType<VRCameraFade>()) {
            StartCoroutine(FindObjectOfType<VRCameraFade>().BeginFadeOut(false));
            }

        StartCoroutine(LoadScenePlayAgain());

        }

    /// <summary>
    /// A physical hit counts as a click, so any collision restarts the scene.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        playAgain();
    }
    public IEnumerator LoadScenePlayAgain()
    {
        Time.timeScale = 1f;
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneName);
        // Polls once per frame until the asynchronous load reports that it is done.
        while (!async.isDone)
            yield return null;

    }

    // Use this for initialization
    void Start () {
        audioSrc = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
