using System;
using UnityEngine;

namespace VRStandardAssets.Utils
{
    // The duel's version of VRInteractiveItem: added to any gameobject the user should be able to
    // interact with by gazing at it. NetVREyeRaycaster calls the methods below, which raise the
    // events for the scripts subscribed to them (e.g. NetButton).
    public class NetVRInteractableItem : MonoBehaviour
    {
        public event Action OnOver;                             // Called when the gaze moves over this object
        public event Action OnOut;                              // Called when the gaze leaves this object
        public event Action OnClick;                            // Called when click input is detected whilst the gaze is over this object.
        public event Action OnDoubleClick;                      // Called when double click input is detected whilst the gaze is over this object.
        public event Action OnUp;                               // Called when Fire1 is released whilst the gaze is over this object.
        public event Action OnDown;                             // Called when Fire1 is pressed whilst the gaze is over this object.

        protected bool m_IsOver;


        public bool IsOver
        {
            get { return m_IsOver; }              // Is the gaze currently over this object?
        }


        public void Over()
        {
            m_IsOver = true;

            if (OnOver != null)
                OnOver();
        }


        public void Out()
        {
            m_IsOver = false;

            if (OnOut != null)
                OnOut();
        }


        public void Click()
        {
            if (OnClick != null)
                OnClick();
        }


        public void DoubleClick()
        {
            if (OnDoubleClick != null)
                OnDoubleClick();
        }


        public void Up()
        {
            if (OnUp != null)
                OnUp();
        }


        public void Down()
        {
            if (OnDown != null)
                OnDown();
        }
    }
}
