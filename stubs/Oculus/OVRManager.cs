// Stand-in for the headset SDK's OVRManager: only PlatformUIConfirmQuit, which on the device shows
// the system's quit confirmation. Here it records that it was asked for (and logs it).
using UnityEngine;

public static class OVRManager
{
    // How many times the quit confirmation was asked for (read by tests).
    public static int confirmQuitRequests;

    public static void PlatformUIConfirmQuit()
    {
        confirmQuitRequests++;
        Debug.Log("[OVRManager] PlatformUIConfirmQuit: system quit confirmation requested");
    }
}
