/*
 * After activate is called, the next gaze over the item starts the tutorial. It removes the skip
 * object, the interactive item and this component, and it resets the Pulse.
 */
using VRStandardAssets.Utils;
using UnityEngine;

public class triggerStart : MonoBehaviour
{
    [SerializeField] private VRInteractiveItem m_InteractiveItem;

    
    public GameObject skipTutorial;

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
        m_InteractiveItem.OnOver -= startTheTutorial;

    }

    void startTheTutorial()
    {
        Destroy(skipTutorial);

        Destroy(GetComponent<VRInteractiveItem>());

        GetComponent<Pulse>().Reset();
        Destroy(this);

    }

    public void activate()
    {
        // This is the only place that subscribes; OnEnable adds nothing.
        m_InteractiveItem.OnOver += startTheTutorial;
    }



}
