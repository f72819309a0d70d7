using UnityEngine;

/// <summary>
/// Holds references only; nothing here binds either weapon to the controller yet.
/// </summary>
public class BindControllerManager : MonoBehaviour
{
    private OVRGearVrController gearController;
    public GameObject bowAndArrow;
    public GameObject crossbow;
    // Use this for initialization
    void Start()
    {
               
    }


    // Update is called once per frame
    void Update()
    {
       
    }
}
