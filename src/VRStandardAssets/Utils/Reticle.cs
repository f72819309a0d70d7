using UnityEngine;
using UnityEngine.UI;

namespace VRStandardAssets.Utils
{
    // The reticle is the gaze pointer: its image is placed where the ray hits,
    // or at a default distance in front of the camera when nothing is hit.
    public class Reticle : MonoBehaviour
    {
        [SerializeField] private float m_DefaultDistance = 5f;      // The distance from the camera when nothing is hit.
        [SerializeField] private Image m_Image;                     // The reticle image, shown and hidden, and moved.
        [SerializeField] private Transform m_Camera;                // The camera the reticle sits in front of.


        public void Hide()
        {
            m_Image.enabled = false;
        }


        public void Show()
        {
            m_Image.enabled = true;
        }


        // Used when nothing is hit.
        public void SetPosition()
        {
            m_Image.transform.position = m_Camera.position + m_Camera.forward * m_DefaultDistance;
            m_Image.transform.rotation = m_Camera.rotation;
        }


        // Used when something is hit: the reticle sits on the hit point, facing the camera.
        public void SetPosition(RaycastHit hit)
        {
            m_Image.transform.position = hit.point;
            m_Image.transform.rotation = m_Camera.rotation;
        }
    }
}
