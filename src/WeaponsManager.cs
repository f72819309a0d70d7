/*
 * Switches between the bow and the crossbow. Start fills weaponPrefabs in the same order as modes.
 * Update turns D-pad left or right presses, or a touchpad press far enough to one side on a
 * connected Gear VR controller, into a step through that list. Each step hides the current weapon,
 * moves currentIndex with wraparound, and shows the weapon whose mode name matches.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class WeaponsManager : MonoBehaviour
{
	public int currentIndex;

	public string[] modes = new string[2]{"bow","crossbow"};
	public string currentMode = "bow";

	public GameObject[] weaponPrefabs = new GameObject[2];

	public GameObject bowAndArrow;
	public GameObject crossBow;

	private VRInput m_VRInput;

	BowController bowController;
	CrossbowController crossbowController;
	
	

	void Start()
	{
		weaponPrefabs[0] = bowAndArrow;
		weaponPrefabs[1] = crossBow;
		m_VRInput = FindObjectOfType<VRInput> ();
		bowController = bowAndArrow.GetComponent<BowController>();
		crossbowController = crossBow.GetComponent<CrossbowController>();
	}

	void rotateWeaponsRight(){
		weaponPrefabs[currentIndex].SetActive(false);
		// With two modes, index 1 steps right to (1+1)%2 = 0.
		currentIndex = (currentIndex + 1) % (modes.Length);
		switchWeapons();
	}

	void rotateWeaponsLeft(){
		weaponPrefabs[currentIndex].SetActive(false);
		currentIndex = currentIndex - 1;
		if (currentIndex < 0)
		{
			currentIndex = modes.Length-1;
		}
		switchWeapons();
	}
	void switchWeapons(){
		currentMode = modes[currentIndex];
		if (currentMode == "bow")
		{
			bowAndArrow.SetActive(true);
		}
		if (currentMode == "crossbow")
		{
			crossBow.SetActive(true);
		}

	}

	

	void Update()
	{
		Vector2 touchpadPos = OVRInput.Get(OVRInput.Axis2D.PrimaryTouchpad, OVRInput.Controller.Active);
		if (OVRInput.GetUp(OVRInput.Button.DpadLeft))
		{
			rotateWeaponsLeft();
		}
		else if (OVRInput.GetUp(OVRInput.Button.DpadRight))
		{
			rotateWeaponsRight();
		}

		else if (OVRInput.GetUp(OVRInput.Button.PrimaryTouchpad) && FindObjectOfType<OVRGearVrController>().getConnected())
		{
			// Touchpad presses within 0.7 of the centre change nothing.
			if (touchpadPos.x > 0.7f)
			{
				rotateWeaponsRight();
			}
			if (touchpadPos.x < -0.7f)
			{
				rotateWeaponsLeft();
			}
		}

	}




}
