/*
 * Initializes the Oculus Platform once and keeps itself alive across scene loads. It then checks
 * entitlement and fetches the logged-in user's Oculus ID. Each step starts the next from its
 * completion callback, and any error is logged and quits the application.
 */
using UnityEngine;
using Oculus;
using Oculus.Platform.Models;
using Oculus.Platform;

public class PlatformInitialize : MonoBehaviour
{
    public string appID;
    static PlatformInitialize s_instance = null;
    public string m_myOculusID;

    // Use this for initialization
    void Awake()
    {
        //Due to initial fade.cs set this up as a singleton
        if(s_instance != null)
        {
            // A later copy, such as one in a reloaded scene, removes itself, so only the first
            // instance and its initialization remain.
            Destroy(gameObject);
            return;
        }
        s_instance = this;
        DontDestroyOnLoad(gameObject);

        Core.Initialize(appID);
    }

    void Start()
    {
        Entitlements.IsUserEntitledToApplication().OnComplete(callbackMethod);
    }

    void callbackMethod(Message msg)
    {
        if (msg.IsError)
        {
            TerminateWithError(msg);
            Debug.Log("not passed");
            return;
        }

        Users.GetLoggedInUser().OnComplete(GetLoggedInUserCallback);
    }

    void GetLoggedInUserCallback(Message<User> msg)
    {
        if (msg.IsError)
        {
            TerminateWithError(msg);
            return;
        }
        // Set only when this callback succeeds.
        m_myOculusID = msg.Data.OculusID; //player's username
    }

    public static void TerminateWithError(Message msg)
    {
        Debug.Log("Error: " + msg.GetError().Message);
        Application.Quit();
    }

    // Update is called once per frame
    void Update()
    {
     
    }
}
