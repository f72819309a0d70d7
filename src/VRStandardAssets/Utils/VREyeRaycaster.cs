using UnityEngine;

namespace VRStandardAssets.Utils
{
    // This class casts a ray forwards from m_Camera every frame, tells the VRInteractiveItem under
    // the ray that the gaze is over it or has left it, places the reticle, and passes the VRInput
    // events to that item. RaycasterManager enables the camera ray (isCamera) or the controller ray.
    public class VREyeRaycaster : MonoBehaviour
    {
        public bool isCamera;                                             // True for the gaze ray from the head, false for the controller ray.

        [SerializeField] private Transform m_Camera;                      // Used to determine the origin and direction of the ray.
        [SerializeField] private LayerMask m_ExclusionLayers;             // Layers to exclude from the raycast.
        [SerializeField] private Reticle m_Reticle;                       // The reticle, if applicable.
        [SerializeField] private VRInput m_VrInput;                       // The abstraction for the VR Input.
        [SerializeField] private float m_RayLength = 500f;                // How far into the scene the ray is cast.

        private VRInteractiveItem m_CurrentInteractible;                  //The current interactive item
        private VRInteractiveItem m_LastInteractible;                     //The last interactive item


        // Subscribing here and unsubscribing in OnDisable means the ray RaycasterManager disables
        // receives no input events.
        private void OnEnable()
        {
            m_VrInput.OnClick += HandleClick;
            m_VrInput.OnDoubleClick += HandleDoubleClick;
            m_VrInput.OnUp += HandleUp;
            m_VrInput.OnDown += HandleDown;
        }


        private void OnDisable()
        {
            m_VrInput.OnClick -= HandleClick;
            m_VrInput.OnDoubleClick -= HandleDoubleClick;
            m_VrInput.OnUp -= HandleUp;
            m_VrInput.OnDown -= HandleDown;
        }


        private void Update()
        {
            EyeRaycast();
        }


        private void EyeRaycast()
        {
            // Create a ray that points forwards from the camera.
            Ray ray = new Ray(m_Camera.position, m_Camera.forward);
            RaycastHit hit;

            // Do the raycast forwards to see if we hit an interactive item
            if (Physics.Raycast(ray, out hit, m_RayLength, ~m_ExclusionLayers))
            {
                VRInteractiveItem interactible = hit.collider.GetComponent<VRInteractiveItem>(); //attempt to get the VRInteractiveItem on the hit object
                m_CurrentInteractible = interactible;

                // If we hit an interactive item and it's not the same as the last interactive item, then call Over
                if (interactible && interactible != m_LastInteractible)
                {
                    interactible.Over();
                }

                // Deactive the last interactive item 
                if (interactible != m_LastInteractible)
                {
                    DeactiveLastInteractible();
                }

                m_LastInteractible = interactible;

                // Something was hit, set at the hit position.
                if (m_Reticle)
                {
                    m_Reticle.SetPosition(hit);
                }
            }
            else
            {
                // Nothing was hit, deactive the last interactive item.
                DeactiveLastInteractible();
                m_CurrentInteractible = null;

                // Position the reticle at default distance.
                if (m_Reticle)
                {
                    m_Reticle.SetPosition();
                }
            }
        }


        private void DeactiveLastInteractible()
        {
            if (m_LastInteractible == null)
            {
                return;
            }

            m_LastInteractible.Out();
            m_LastInteractible = null;
        }


        private void HandleUp()
        {
            if (m_CurrentInteractible != null)
            {
                m_CurrentInteractible.Up();
            }
        }


        private void HandleDown()
        {
            if (m_CurrentInteractible != null)
            {
                m_CurrentInteractible.Down();
            }
        }


        private void HandleClick()
        {
            if (m_CurrentInteractible != null)
            {
                m_CurrentInteractible.Click();
            }
        }


        private void HandleDoubleClick()
        {
            if (m_CurrentInteractible != null)
            {
                m_CurrentInteractible.DoubleClick();
            }
        }
    }
}
