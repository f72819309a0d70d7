using UnityEngine;

namespace VRStandardAssets.Utils
{
    public class VRCameraUI : MonoBehaviour
    {
        [SerializeField] private Canvas m_Canvas;                  


        private void Awake()
        {
            // We're having to forcibly enable the canvas to work in the build (see the console's warning) 
            // even though we set the checkbox in the inspector;
            m_Canvas.enabled = true;

            // The canvas's render order needs to be high so we can see it, but behind the reticle
            m_Canvas.sortingOrder = short.MaxValue;
            // Forces the canvas to rebuild now, so the enabled state and sort order take effect
            // before the first frame draws.
            Canvas.ForceUpdateCanvases();
        }
    }
}
