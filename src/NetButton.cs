/*
 * Turns clicks on the NetVRInteractableItem into a button sound plus the OnClick UnityEvent. When
 * both renderers are assigned, it also swaps between the hover and idle renderers as the pointer
 * enters and leaves.
 */
using UnityEngine;
using UnityEngine.Events;
using VRStandardAssets.Utils;

[RequireComponent(typeof(NetVRInteractableItem))]
public class NetButton : MonoBehaviour {

    public UnityEvent OnClick;

    public Renderer HoverRenderer;
    public Renderer IdleRenderer;
    private NetVRInteractableItem m_InteractiveItem;

    // Use this for initialization
    void Awake () {
        m_InteractiveItem = GetComponent<NetVRInteractableItem>();
        m_InteractiveItem.OnClick += OnClickButton;

        // Hover swapping is wired only when both renderers exist, and the immediate call sets the
        // starting state.
        if(HoverRenderer != null && IdleRenderer != null)
        {
            m_InteractiveItem.OnOver += CheckHoverEffect;
            m_InteractiveItem.OnOut += CheckHoverEffect;
            CheckHoverEffect();
        }
    }

    private void OnClickButton()
    {
        NetGameManager.Instance.Dialog.PlayButtonSound();

        if (OnClick != null)
        {
            OnClick.Invoke();
        }
    }

    private void CheckHoverEffect()
    {
        HoverRenderer.enabled = m_InteractiveItem.IsOver;
        IdleRenderer.enabled = !m_InteractiveItem.IsOver;
    }

}
