/*
 * Shows its first child while the gaze pointer is over the linked VRInteractiveItem and hides it
 * when the pointer leaves. Handlers are attached on enable and removed on disable.
 */
using UnityEngine;
using VRStandardAssets.Utils;
using UnityEngine.SceneManagement;

public class GlowChild : MonoBehaviour {
	[SerializeField] private VRInteractiveItem m_InteractiveItem;

	void OnEnable()
	{
		m_InteractiveItem.OnOver += show;
		m_InteractiveItem.OnOut += hide;
	}

	void OnDisable()
	{
		m_InteractiveItem.OnOver -= show; 
		m_InteractiveItem.OnOut -= hide;
	}

	private void show() {
		transform.GetChild(0).gameObject.SetActive(true);
	}
	private void hide() {
		transform.GetChild(0).gameObject.SetActive(false);
	}

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		
	}
}
