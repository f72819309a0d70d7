using System;

using UnityEngine;

using VRStandardAssets.Utils;

// This script is for utilising the VR Eye Raycaster with the scene objects.
// This script will fire events that can be subscribed to by the objects in the scene.
// This script needs to be placed on the Main Camera within the VR Camera Rig.
// In addition to this, the VR Interactive items must be on the Default layer.
namespace VRStandardAssets.Utils
{
    /// <summary>
    /// Casts from m_Camera every frame and routes hover and VRInput events to the
    /// NetVRInteractableItem under the ray.
    /// </summary>
    public class NetVREyeRaycaster : MonoBehaviour
    {
        // This class handles the firing of gaze based events.
        [SerializeField] private Transform m_Camera;                      // Used to determine the origin and direction of the ray.
        [SerializeField] private LayerMask m_ExclusionLayers;             // Layers to exclude from the raycast.
        [SerializeField] private Reticle m_Reticle;                       // The reticle, if applicable.
        [SerializeField] private VRInput m_VrInput;                       // The abstraction for the VR Input.
        [SerializeField] private bool m_ShowDebugRay;                     // Optionally show the debug ray.
        [SerializeField] private float m_DebugRayLength = 5f;             // Debug ray length.
        [SerializeField] private float m_DebugRayDuration = 1f;           // How long the Debug ray will remain visible.
        [SerializeField] private float m_RayLength = 500f;                // How far into the scene the ray is cast.

        public event Action<RaycastHit> OnRaycasthit;                   // This event is called every frame that the user's gaze is over a collider.

        OVRGearVrController gearController;

        private NetVRInteractableItem m_CurrentInteractible;                //The current interactive item
        private NetVRInteractableItem m_LastInteractible;                   //The last interactive item



        // Utility for other classes to get the current interactive item
        public NetVRInteractableItem CurrentInteractible {
            get { return m_CurrentInteractible; }
        }


        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable means a raycaster that NetCameraRig
        /// disables receives no input events.
        /// </summary>
        private void OnEnable()
        {
            gearController = FindObjectOfType<OVRGearVrController>();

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
            // Show the debug ray if required
            if (m_ShowDebugRay)
            {
                Debug.DrawRay(m_Camera.position, m_Camera.forward * m_DebugRayLength, Color.blue, m_DebugRayDuration);
            }

            // Create a ray that points forwards from the camera.
            Ray ray = new Ray(m_Camera.position, m_Camera.forward);
            RaycastHit hit;

            // Do the raycast forweards to see if we hit an interactive item
            if (Physics.Raycast(ray, out hit, m_RayLength, ~m_ExclusionLayers))
            {
                // Only the hit collider's own GameObject is checked. A collider without the
                // component sets the current item to null.
                NetVRInteractableItem interactible = hit.collider.GetComponent<NetVRInteractableItem>(); //attempt to get the VRInteractiveItem on the hit object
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

                // Remembering the last item makes Over fire once on entry, not every frame.
                m_LastInteractible = interactible;

                // Something was hit, set at the hit position.
                if (m_Reticle)
                {
                    m_Reticle.SetPosition(hit);
                }

                // Fires for any collider hit, interactive or not.
                if (OnRaycasthit != null)
                {
                    OnRaycasthit(hit);
                }
            }
            else
            {
                // Nothing was hit, deactive the last interactive item.
                DeactiveLastInteractible();
                // Cleared so that input events reach no item while nothing is hit.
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

        /// <summary>
        /// Input goes to whatever is under the ray when the event arrives, so Down and Up can reach
        /// different items.
        /// </summary>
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
