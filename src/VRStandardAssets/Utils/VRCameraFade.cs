using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace VRStandardAssets.Utils
{
    // This class fades the view in and out. The fade is an alpha between 0 (clear) and
    // 1 (covered) run over m_FadeDuration; OnFadeComplete is raised when a fade has run its duration.
    // It goes on the main camera.
    public class VRCameraFade : MonoBehaviour
    {
        public event Action OnFadeComplete;                         // Called when a fade finishes.

        [SerializeField] private Image m_FadeImage;                 // The image covering the view, if any; its alpha follows the fade.
        [SerializeField] private float m_FadeDuration = 2f;         // How long a fade takes.
        [SerializeField] private bool m_FadeInOnStart = true;       // Whether the scene starts covered and fades in.

        private float m_Alpha;                                      // 0 is clear, 1 is covered.
        private int m_FadeCount;                                    // Counts fades started; an older fade stops when a newer one starts.


        private void Start()
        {
            if (m_FadeInOnStart)
            {
                SetAlpha(1f);
                FadeIn(false);
            }
        }


        public void SetFadeDuration(float duration)
        {
            m_FadeDuration = duration;
        }


        // The bool is whether audio fades too; audio is not faded here.
        public void FadeOut(bool fadeAudio)
        {
            StartCoroutine(BeginFadeOut(fadeAudio));
        }


        public void FadeIn(bool fadeAudio)
        {
            StartCoroutine(BeginFadeIn(fadeAudio));
        }


        public IEnumerator BeginFadeOut(bool fadeAudio)
        {
            return BeginFade(1f);
        }


        public IEnumerator BeginFadeIn(bool fadeAudio)
        {
            return BeginFade(0f);
        }


        private IEnumerator BeginFade(float endAlpha)
        {
            int fade = ++m_FadeCount;
            float startAlpha = m_Alpha;
            float timer = 0f;

            // Unscaled time, so a fade also finishes while the game is paused.
            while (timer < m_FadeDuration)
            {
                yield return null;

                if (fade != m_FadeCount)
                    yield break;

                timer += Time.unscaledDeltaTime;
                SetAlpha(Mathf.Lerp(startAlpha, endAlpha, timer / m_FadeDuration));
            }

            SetAlpha(endAlpha);

            if (OnFadeComplete != null)
                OnFadeComplete();
        }


        private void SetAlpha(float alpha)
        {
            m_Alpha = alpha;

            if (m_FadeImage != null)
            {
                Color color = m_FadeImage.color;
                color.a = alpha;
                m_FadeImage.color = color;
            }
        }
    }
}
