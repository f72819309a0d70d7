/*
 * Runs a whole-second countdown on a TextMesh that beeps on each change and spins along a curve.
 * Afterwards the text hides, a start effect and sound play for two seconds, and the object
 * deactivates itself.
 */
using System.Collections;
using UnityEngine;

public class CountDownCanvas : MonoBehaviour {

    [SerializeField]
    private TextMesh m_Text;

    [SerializeField]
    private GameObject m_StartEffect;

    [SerializeField]
    private AnimationCurve m_TextAnimYRotCurve;

    [SerializeField]
    private AudioClip m_CountBeepClip;

    [SerializeField]
    private AudioClip m_StartClip;

    private void Start()
    {
        StartCountDown(3f);
    }

    private void OnEnable()
    {
        m_Text.gameObject.SetActive(false);
        m_StartEffect.gameObject.SetActive(false);
    }

    public void StartCountDown(float time)
    {
        StartCoroutine(_StartCountDown(time));
    }

    IEnumerator _StartCountDown(float time)
    {
        m_Text.gameObject.SetActive(true);
        m_Text.text = Mathf.CeilToInt(time).ToString();

        string lastString = m_Text.text;

        // Steps down by frame time. With time 3, CeilToInt shows 3 while i is above 2, then 2,
        // then 1, and 0 only if i lands exactly on zero; each change of text beeps once.
        for (float i = time; i >= 0f; i -= Time.deltaTime)
        {
            yield return null;
            m_Text.text = Mathf.CeilToInt(i).ToString();
            // 시작하면 다시 체크해서 삑 소리내기
            if(lastString != m_Text.text)
            {
                NetGameManager.Instance.Dialog.PlaySound(m_CountBeepClip, 0.6f);
                lastString = m_Text.text;
            }

            // i % 1 sweeps from near 1 down to 0 within every second, so the curve replays once
            // per shown number and its value is scaled by 90 into Y-rotation degrees.
            float eval = m_TextAnimYRotCurve.Evaluate(i % 1f);
            m_Text.transform.localRotation = Quaternion.Euler(0f, eval* 90f, 0f);
        }

        m_Text.gameObject.SetActive(false);
        m_StartEffect.SetActive(true);
        NetGameManager.Instance.Dialog.PlaySound(m_StartClip, 1f);
        yield return new WaitForSeconds(2);
        m_StartEffect.SetActive(false);
        this.gameObject.SetActive(false);
    }
}
