// Stand-in for the headset SDK's OVRGearVrController (the handheld controller's component).
// The host (start, tests) gives the connection state through the static fields below.
using UnityEngine;

public class OVRGearVrController : MonoBehaviour
{
    // Host API: is a controller connected, and is it the active input (true unless the host says not).
    public static bool connected;
    public static bool active = true;

    public bool getConnected()
    {
        return connected;
    }

    public bool getConnectedAndActive()
    {
        return connected && active;
    }
}
