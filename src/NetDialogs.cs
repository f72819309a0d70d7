/*
 * Switches the lobby and game panels under a single canvas: connecting, character select, ready or
 * waiting, start, countdown, result, lost and disconnected. Each of these steps also calls
 * UpdateBowReticleVisiblity. That method records whether the bow should show and then applies it
 * to the local player's bow, the gaze reticle and the controller root. Pausing overrides that
 * stored wish without erasing it. The start and ready buttons are only managed while neither the
 * character select panel nor the result panel is open.
 */
using UnityEngine;
using UnityEngine.UI;
using VRStandardAssets.Utils;

public class NetDialogs : MonoBehaviour {
	[SerializeField] GameObject m_Connecting;
	[SerializeField] GameObject m_CharacterSelect;
	[SerializeField] GameObject m_Result;
	[SerializeField] GameObject m_Lost;
	[SerializeField] GameObject m_Waiting;
	[SerializeField] GameObject m_ReadyButton; 
	[SerializeField] GameObject m_StartGameButton;
	[SerializeField] GameObject m_CountDown;
	[SerializeField] GameObject m_Disconnected;
	[SerializeField] Reticle m_Reticle;
	[SerializeField] GameObject m_ContollerVisibleRoot;
	[SerializeField] AudioClip m_ClickClip;
	AudioSource m_AudioSource;

	bool m_BowVisible;
	public bool IsBowVisible {
		// While paused, the bow is hidden whatever was last requested.
		get { return m_BowVisible && !m_IsPaused; }
	}

	public bool CanShowStartButton {
		get { return !m_CharacterSelect.activeSelf && !m_Result.activeSelf; }
	}
 
	public void Start() {
		m_Reticle.Show();
		m_Connecting.SetActive(true);

		var vrInput = NetGameManager.Instance.CameraRig.GetComponentInChildren<VRInput>();

		m_AudioSource = gameObject.AddComponent<AudioSource>();
		m_AudioSource.volume = 0.1f;
		m_AudioSource.playOnAwake = false;
        // The cancel button on the VR input toggles the pause menu.
        vrInput.OnCancelUp += TogglePause;
    }

	public void CharacterSelect() {
		m_Connecting.SetActive(false);
		m_CharacterSelect.SetActive(true);
		UpdateBowReticleVisiblity(true);
	}

	public void SetupReady() {
		if(!CanShowStartButton)
			return;
		 
		// The master client waits until TryShowStartButton finds that the game can start. Every
		// other client gets a ready button instead.
		if (PhotonNetwork.isMasterClient) {
			m_ReadyButton.SetActive(false);
			m_StartGameButton.SetActive(false);
			m_Waiting.SetActive(true);
		} else {
			m_ReadyButton.SetActive(true);
			m_StartGameButton.SetActive(false);
			m_Waiting.SetActive(false); 
		}
       

        UpdateBowReticleVisiblity(true);
    }

	public void DisconnectedFromPhoton() {
		UpdateBowReticleVisiblity(false);

		for (int i = 0; i < transform.childCount; i++) {
			var child = transform.GetChild(i);
			// The pause menu keeps its state. Every other child is hidden except the disconnected
			// panel.
			if (child.gameObject == m_PauseMenu)
				continue;
        
			child.gameObject.SetActive(child.gameObject == m_Disconnected);
		}
	}

	public void ShowCountDown(float time) {
		UpdateBowReticleVisiblity(true);
		m_ReadyButton.SetActive(false);
		m_StartGameButton.SetActive(false);
		m_Waiting.SetActive(false);
		m_CountDown.SetActive(true);
		m_CountDown.GetComponent<CountDownCanvas>().StartCountDown(time);
	}

	public void TryShowStartButton() {
		if(!CanShowStartButton)
        	return;
    
        if (!NetGameManager.Instance.CanStartGame())
            return;
    
        UpdateBowReticleVisiblity(true);
        m_Waiting.SetActive(false);
        m_StartGameButton.SetActive(true);
	}

	public void TryBackToWaiting() {
		// Goes back to waiting only if the start button is showing and the game can no longer
		// start.
		if (!m_StartGameButton.activeSelf)
			return;

		if(NetGameManager.Instance.CanStartGame())
			return;

		UpdateBowReticleVisiblity(true);
        m_Waiting.SetActive(true);
        m_StartGameButton.SetActive(false);
	}

	public void SyncScore(string[] names, int[] scores) {
		m_Result.GetComponent<ResultCanvas>().SetScores(names, scores);
	}

	public void GameEnd() {
		UpdateBowReticleVisiblity(false);
		m_Lost.SetActive(false);
		m_Result.SetActive(true);
	}
	
	public void PlayerDied() {
		UpdateBowReticleVisiblity(false);
		m_Lost.SetActive(true);
	}

	void UpdateBowReticleVisiblity(bool isBowVisible) {
		m_BowVisible = isBowVisible;
        if (NetPlayer.LocalPlayer != null) {
            // Before the local player exists, the bow is skipped, but the wish is still stored in
            // m_BowVisible.
            NetPlayer.LocalPlayer.Bow.SetVisible(IsBowVisible);
        }

		if (IsBowVisible) {
			m_Reticle.Hide();
        } else {
			m_Reticle.Show();
        }

		// The controller root is shown exactly when the bow is not.
		m_ContollerVisibleRoot.SetActive(!IsBowVisible);
    }
 
	public void StartGameButton() {
		if (FindObjectOfType<AnalyticsManager>()) {
			FindObjectOfType<AnalyticsManager>().LogMultiStartRound(Time.timeSinceLevelLoad, false);
		}
		NetGameManager.Instance.StartGame();
    }

	public void ReturnToMainButton() {
		PunMatchManager.Instance.GoBackToMainScene();
	}

	public void SendReady() {
		UpdateBowReticleVisiblity(true);
		m_ReadyButton.SetActive(false);
		m_Waiting.SetActive(true);
		NetPlayer.LocalPlayer.RoomPlayer.PublishReady(true);
	}
	

	[SerializeField] GameObject m_PauseMenu;
	bool m_IsPaused;
	public bool IsPaused { get { return m_IsPaused; } }
	public void TogglePause() {
		m_IsPaused = !m_IsPaused;
        m_PauseMenu.SetActive(m_IsPaused);

		// Applies the stored wish again, so pausing hides the bow and shows the reticle, and
		// unpausing restores both.
		UpdateBowReticleVisiblity(m_BowVisible);
	}

	public void CloseResult() {
		// The result panel must be hidden first; otherwise CanShowStartButton is false and
		// SetupReady would return at once.
		m_Result.SetActive(false);
		SetupReady();

		NetPlayer.LocalPlayer.ReviveAndToNextGame();

		if (PhotonNetwork.isMasterClient) {
			TryShowStartButton();
		}
	}

	public void CharacterChange(int index) {
		// The character select panel is hidden before SetupReady for the same reason as in
		// CloseResult.
		m_CharacterSelect.SetActive(false);
		SetupReady();

		NetPlayer.LocalPlayer.RoomPlayer.PublishCharacterChange(index);

		if (PhotonNetwork.isMasterClient) {
			TryShowStartButton();
		}
	}
	public void PlayButtonSound(){
		// The volume is reset because PlaySound may have left the shared source at another level.
		m_AudioSource.volume = 0.1f;
		m_AudioSource.PlayOneShot(m_ClickClip);
	}
	public void PlaySound(AudioClip clip,float volumn){
		m_AudioSource.volume = volumn;
		m_AudioSource.PlayOneShot(clip);
	}
}
