using UnityEngine;
using UnityEngine.UI;
using VRStandardAssets.Utils;

public class ReticleChanger : MonoBehaviour {

    public NetVREyeRaycaster Raycaster;
    public Sprite ReticleOn;
    public Sprite ReticleOff;

    private Image m_ReticleImage;

	// Use this for initialization
	public void Awake () {
        // The Image must be on this same object.
        m_ReticleImage = GetComponent<Image>();
    }
	
	// Update is called once per frame
	void Update () {
        // Shows ReticleOn whenever the ray is over an interactable item.
        m_ReticleImage.sprite = Raycaster.CurrentInteractible == null ? ReticleOff : ReticleOn;
	}
}
