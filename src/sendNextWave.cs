/*
 * Starts the next enemy wave from a gazed button. A click tells SwitchPos to swap positions and
 * activates the spawner's first child, and an object named "nextwave" then hides itself. Gazing
 * over and away shows and hides the button's first child.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class sendNextWave : MonoBehaviour
{
	[SerializeField] private VRInteractiveItem m_InteractiveItem;
    public Transform enemySpawner;

    private SwitchPos switchPos;

    public sendNextWave()
    {

    }

    private void OnEnable()
    {
        // Looked up on each enable, before the click handler can run.
        switchPos = FindObjectOfType<SwitchPos>();
        m_InteractiveItem.OnClick += sendWave;
        
		m_InteractiveItem.OnOver += showButton;
        m_InteractiveItem.OnOut += hideButton;
    }

    private void OnDisable()
    {
        m_InteractiveItem.OnClick -= sendWave;

		m_InteractiveItem.OnOver -= showButton;
        m_InteractiveItem.OnOut -= hideButton;
        
    }


    void sendWave(){
        switchPos.SwitchPositions();
        enemySpawner.GetChild(0).gameObject.SetActive(true); 
        if(gameObject.name =="nextwave"){
            gameObject.SetActive(false);
        }

    }

    void showButton()
    {
        transform.GetChild(0).gameObject.SetActive(true);
    }

    void hideButton()
    {
        transform.GetChild(0).gameObject.SetActive(false);
    }
}
