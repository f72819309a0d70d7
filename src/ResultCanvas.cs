/*
 * Fills paired name and score TextMesh slots from the arrays and hides slots past the end of
 * names; e.g. 4 slots with 2 names shows slots 0–1 and hides 2–3.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResultCanvas : MonoBehaviour {

    public List<TextMesh> Names;
    public List<TextMesh> Scores;
    
    public void SetScores(string[] names, int[] scores)
    {
        for(int i = 0; i < Names.Count; i++)
        {
            // Scores are read at the same index as names, so both arrays line up per slot.
            bool isEmpty = i >= names.Length;
            Names[i].gameObject.SetActive(!isEmpty);
            Scores[i].gameObject.SetActive(!isEmpty);

            if (!isEmpty)
            {
                Names[i].text = names[i];
                Scores[i].text = scores[i].ToString();
            }
        }
    }
}
