using System;
using UnityEngine;

namespace VRStandardAssets.Utils
{
    // This class reads the input device each frame and turns it into events:
    // mouse button 0 is the fire button and Escape is the back button.
    public class VRInput : MonoBehaviour
    {
        public event Action OnClick;                                // Called when the fire button is released after a press.
        public event Action OnDown;                                 // Called when the fire button is pressed.
        public event Action OnUp;                                   // Called when the fire button is released.
        public event Action OnDoubleClick;                          // Called on a second click within m_DoubleClickTime.
        public event Action OnCancelUp;                             // Called when the back button is released.

        [SerializeField] private float m_DoubleClickTime = 0.3f;    // The most time between two clicks of a double click.

        private float m_LastClickTime = -1f;                        // When the last single click happened (unscaled), -1 for none.


        private void Update()
        {
            CheckInput();
        }


        private void CheckInput()
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (OnDown != null)
                    OnDown();
            }

            if (Input.GetMouseButtonUp(0))
            {
                if (OnUp != null)
                    OnUp();

                // Every release is a click; a second one soon after the first is also a double click.
                // Unscaled time keeps this working while the game is paused.
                if (OnClick != null)
                    OnClick();

                if (m_LastClickTime >= 0f && Time.unscaledTime - m_LastClickTime < m_DoubleClickTime)
                {
                    m_LastClickTime = -1f;

                    if (OnDoubleClick != null)
                        OnDoubleClick();
                }
                else
                {
                    m_LastClickTime = Time.unscaledTime;
                }
            }

            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (OnCancelUp != null)
                    OnCancelUp();
            }
        }
    }
}
