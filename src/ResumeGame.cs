/*
 * Unpauses the game through ShowUniversalMenu when this item is clicked or collided with. Awake
 * fetches the interactive item before OnEnable subscribes, and each call looks up the menu afresh.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class ResumeGame : MonoBehaviour {
    [SerializeField] private VRInteractiveItem m_InteractiveItem;

    private void Awake()
    {
        m_InteractiveItem = GetComponent<VRInteractiveItem>();
    }

    void OnEnable()
    {
        m_InteractiveItem.OnClick += resumeGame;
    }

    void OnDisable()
    {
        m_InteractiveItem.OnClick -= resumeGame;
    }

    void OnCollisionEnter(Collision collision)
    {
        resumeGame();
    }

    void resumeGame()
    {
        FindObjectOfType<ShowUniversalMenu>().unpauseGame();
    }

    // Update is called once per frame
    void Update () {
	
	}
}
