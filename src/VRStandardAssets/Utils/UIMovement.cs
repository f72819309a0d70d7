using UnityEngine;

namespace VRStandardAssets.Utils
{
    // While enabled, this keeps its object where it sits relative to the camera, so the object
    // turns with the camera. ArrowParent enables it when the bow is bound to the camera rig.
    public class UIMovement : MonoBehaviour
    {
        [SerializeField] private Transform m_Camera;                // The camera to follow; the main camera if not set.

        private Vector3 m_Offset;                                   // The position in the camera's space.
        private Quaternion m_RotationOffset;                        // The rotation relative to the camera.


        private void Awake()
        {
            if (m_Camera == null)
                m_Camera = Camera.main.transform;

            m_Offset = Quaternion.Inverse(m_Camera.rotation) * (transform.position - m_Camera.position);
            m_RotationOffset = Quaternion.Inverse(m_Camera.rotation) * transform.rotation;
        }


        private void Update()
        {
            transform.position = m_Camera.position + m_Camera.rotation * m_Offset;
            transform.rotation = m_Camera.rotation * m_RotationOffset;
        }
    }
}
