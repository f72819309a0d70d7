/*
 * Gaze button that skips or starts the tutorial when clicked or hit by a collider. With
 * actuallySkip set it hands off to ArrowPointer and hides its parent, and gaze plays no grow or
 * shrink animation. Otherwise it closes the panel, swaps menu music for game music, activates the
 * first box and the UI Stats trigger, shows firstUI, then disables itself and hides its parent.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class SkipTutorial : MonoBehaviour {
    [SerializeField]
    private VRInteractiveItem m_InteractiveItem;
    public GameObject firstUI;
    public MusicManager MenuMusic;
    public MusicManager GameMusic;

    public bool actuallySkip;

    public GameObject firstBox;

    private void OnEnable()
    {
        // Removed again in OnDisable so a hidden button stops reacting.
        m_InteractiveItem.OnClick += skipTutorial;
        m_InteractiveItem.OnOver += grow;
        m_InteractiveItem.OnOut += shrink;
    }

    private void OnDisable()
    {
        m_InteractiveItem.OnClick -= skipTutorial;
        m_InteractiveItem.OnOver -= grow;
        m_InteractiveItem.OnOut -= shrink;
    }

    private void grow()
    {
        if(actuallySkip)
        {
            return;
        }
        GetComponentInParent<Animator>().SetTrigger("Gaze1Grow");
    }

    private void shrink()
    {
        if (actuallySkip)
        {
            return;
        }
        GetComponentInParent<Animator>().SetTrigger("Gaze1Shrink");
    }

    void OnCollisionEnter(Collision collision)
    {
        skipTutorial();
    }

    void skipTutorial()
    {
        if (actuallySkip)
        {
            FindObjectOfType<ArrowPointer>().skipTutorial();
            transform.parent.gameObject.SetActive(false);
            return;
        }


        GetComponentInParent<Animator>().SetTrigger("Close");

        MenuMusic.StopMusic();
        GameMusic.PlayMusic();
        
        if(firstBox != null)
        {
            // firstBox is optional; when set, its interactive item is switched on.
            firstBox.GetComponent<VRInteractiveItem>().activated = true;
        }
        
        
        GameObject.Find("UI Stats").GetComponent<triggerStart>().activate();

        firstUI.SetActive(true);
        enabled = false;
        transform.parent.gameObject.SetActive(false);
        
    }
}
