/*
 * Sets a UI Image's fill to the health ratio.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Image filledImage;
    

    public void SetHealth(int current, int max)
    {
        // Negative health clamps to an empty bar; e.g. 30 of 120 fills 0.25.
        filledImage.fillAmount = Mathf.Max(0, current / (float)max);   
    }

}
