using System;
using UnityEngine;
using UnityEngine.UI;


namespace VRStandardAssets.Utils
{
    // This class is intended to be added to any gameobject that the user
    // should be able to interact with by gazing at it.
    // Events are available for gazing over, out and on click.
    // This class provides base functionality to know when the gaze is over or not,
    // and it is expected that other classes will make use of this base functionality.

    // For example, the other scripts provided find the VRInteractiveItem component
    // and register to the OnClick event, calling a method that is specific to
    // that script's purpose.
    //
    // Setting activated to false stops this item from reacting to input events.
    public class VRInteractiveItem : MonoBehaviour
    {
        public event Action OnOver;                             // Called when the gaze moves over this object
        public event Action OnOut;                              // Called when the gaze leaves this object
        public event Action OnClick;                            // Called when click input is detected whilst the gaze is over this object.
        public event Action OnDoubleClick;                      // Called when double click input is detected whilst the gaze is over this object.
        public event Action OnUp;                               // Called when Fire1 is released whilst the gaze is over this object.
        public event Action OnDown;                             // Called when Fire1 is pressed whilst the gaze is over this object.

        public GameObject GUIReticle;
        public GameObject originalReticle;
        public Sprite otherImage;
        public Sprite originalImage;
        private AudioSource audioSrc;

        protected bool m_IsOver;
        public bool activated = true;
        

        /// <summary>
        /// Adds its own quiet AudioSource for the click sound. Objects tagged GUIReticle and
        /// GUIReticle1 and one named "_GAME MANAGER_", each with an Image, must exist or Start
        /// throws.
        /// </summary>
        private void Start()
        {           
            audioSrc = gameObject.AddComponent<AudioSource>();
            audioSrc.volume = 0.1f;
            AudioClip audioClip = Resources.Load("audio/click") as AudioClip;
            audioSrc.clip = audioClip;
            audioSrc.playOnAwake = false;
         GUIReticle = GameObject.FindGameObjectWithTag("GUIReticle");

         originalReticle = GameObject.FindGameObjectWithTag("GUIReticle1");

         originalImage = originalReticle.GetComponent<Image>().sprite;

         otherImage = GameObject.Find("_GAME MANAGER_").GetComponent<Image>().sprite;
            
        }
        

        public bool IsOver
        {
            get { return m_IsOver; }				  // Is the gaze currently over this object?
        }


        // The below functions are called by the VREyeRaycaster when the appropriate input is detected.
        // They in turn call the appropriate events should they have subscribers.
        public void Over()
        {
        
            // While deactivated, gaze-over is ignored: no sound, no reticle swap, and IsOver keeps
            // its old value.
            if (activated){
            // The null check covers Over arriving before Start has added the AudioSource.
            if(audioSrc != null)
                {audioSrc.Play();}

            // Swaps the shared reticle to the hover sprite; Out puts back the sprite read from
            // GUIReticle1.
            GUIReticle.GetComponent<Image>().sprite = otherImage;
             m_IsOver = true;

            if (OnOver != null)
                OnOver();
            }
              
        }


        public void Out()
        {
            // If activated is cleared while gazed at, Out does nothing, so IsOver and the hover
            // reticle stay until it is re-activated.
            if (activated){
                GUIReticle.GetComponent<Image>().sprite = originalImage;
            m_IsOver = false;

            if (OnOut != null)
                OnOut();
            }
        }


        public void Click()
        {
            if(activated){
                 print("clicked");
            // The click sound plays only when something subscribes to OnClick.
            if (OnClick != null){
                print("clicked");
                audioSrc.Play();
                OnClick();}
            }
        }

        public void DoubleClick()
        {
           if (activated){
            if (OnDoubleClick != null)
                OnDoubleClick();
           }
        }


        public void Up()
        {
            if (activated){
            if (OnUp != null)
                OnUp();
            }
        }


        public void Down()
        {
            if (activated){
                if (OnDown != null)
                    OnDown();
            }
        }
    }
}
