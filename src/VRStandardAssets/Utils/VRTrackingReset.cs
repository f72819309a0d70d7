using UnityEngine;
using UnityEngine.VR;

namespace VRStandardAssets.Utils
{
    // This script resets tracking after a device pause.

    public class VRTrackingReset : MonoBehaviour
    {
	    /// <summary>
	    /// Recenters on both pause and resume, because pauseStatus is not checked.
	    /// </summary>
	    private void OnApplicationPause ( bool pauseStatus )
	    {
		    InputTracking.Recenter ();
	    }
    }
}
