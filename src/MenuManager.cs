using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Knows the menu panel shown (currentUI, set in the scene to the first dialog) and the panels it
/// was opened from, so the back button steps back one screen at a time. endlessMode carries the
/// endless choice into the next stage.
/// </summary>
public class MenuManager : MonoBehaviour {

    public static bool endlessMode;

    public GameObject currentUI;

    private GameObject lastUI;
    private Stack<GameObject> previousUI = new Stack<GameObject>();

    // Update is called once per frame
    void Update () {
        rememberUI();
    }

    // Buttons set currentUI directly, so a change is noticed here and the panel before it kept.
    void rememberUI()
    {
        if (currentUI != lastUI)
        {
            if (lastUI != null)
            {
                previousUI.Push(lastUI);
            }
            lastUI = currentUI;
        }
    }

    /// <summary>
    /// Hides the current panel and shows the one it was opened from. Does nothing on the first one.
    /// </summary>
    public void goBackUI()
    {
        rememberUI();
        if (previousUI.Count == 0)
        {
            return;
        }

        currentUI.SetActive(false);
        currentUI = previousUI.Pop();
        currentUI.SetActive(true);
        lastUI = currentUI;
    }
}
