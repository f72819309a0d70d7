/*
 * Keeps the attached TextMesh showing Prefix plus NetStatistic's CurrentCCU. A coroutine started
 * on each enable re-queries every five seconds, and FetchingString is shown until a positive value
 * arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class CCUText : MonoBehaviour {

    private TextMesh m_TextMesh;
    public string Prefix;
    public string FetchingString = "Fetching...";

	// Use this for initialization
	void Awake () {
        m_TextMesh = GetComponent<TextMesh>();
    }

    private void OnEnable()
    {
        m_TextMesh.text = Prefix + FetchingString;
        StartCoroutine(_GetCCULoop());
    }

    IEnumerator _GetCCULoop()
    {
        while (true)
        {
            // Yielding on the request coroutine means CurrentCCU is fresh here; zero or the -1
            // error value falls back to FetchingString.
            yield return NetStatistic.Instance.UpdateCCU();
            if (NetStatistic.Instance.CurrentCCU <= 0)
            {
                m_TextMesh.text = Prefix + FetchingString;
            }
            else
            {
                m_TextMesh.text = Prefix + NetStatistic.Instance.CurrentCCU.ToString();
            }
            yield return new WaitForSeconds(5);
        }

    }
}
