/*
 * Sends gameplay analytics events to Mixpanel through one persistent component. Awake keeps the
 * first instance as the static Instance and destroys later copies, so the manager survives scene
 * loads. Event names and property keys are the enum member names converted to strings, so renaming
 * a member changes what gets recorded. Each Log helper builds a Value of properties and passes it
 * to LogEvent, which calls Mixpanel.Track.
 */
using UnityEngine;
using mixpanel;


public class AnalyticsManager : MonoBehaviour {
	public static AnalyticsManager Instance { get; private set; }

    /// <summary>
    /// Only the names of these members reach Mixpanel. Their numeric values, such as the jump from
    /// WaveReached (2) to PlayTime (5), are never sent by this class.
    /// </summary>
    public enum PropertyKeys {
        KilledBy = 1,
        WaveReached,
        PlayTime = 5,
        Disconnected,
        ScoreOne,
        ScoreTwo,
        PlayerNameOne,
        PlayerNameTwo,
        PowerUp,
        StageSelected,
        EndlessMode

    }


	public enum EventType {
		GameOverSingle,
		GameOverMulti,
		PlayerDeath,
        PowerUp,
        StageLaunched,
        GameLaunched,
        MultiStartRound
	}

	void Awake()
	{
		// Instance is a UnityEngine.Object, so this test uses Unity's implicit bool conversion. It
		// is false once the earlier manager has been destroyed.
		if (Instance) {
			// DestroyImmediate removes the duplicate before its Start can run, so only the first
			// manager logs GameLaunched.
			DestroyImmediate(gameObject);
		}
		else {
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	void Start()
	{
		LogEvent (EventType.GameLaunched);
	}

	public void LogEvent(EventType eventType)
	{
		Mixpanel.Track (GetEventName (eventType));
	}

	public void LogEvent(EventType eventType, Value properties)
	{
		Mixpanel.Track (GetEventName (eventType), properties);
	}

	private string GetEventName(EventType eventType)
	{
		// For example, EventType.StageLaunched is tracked as the string "StageLaunched".
		return eventType.ToString ();
	}

	/// <summary>
	/// Records which stage started and whether endless mode is on, under the keys "StageSelected"
	/// and "EndlessMode".
	/// </summary>
	public void LogStageLaunched(string stageName, bool endlessMode)
	{
		Value properties = new Value ();
		properties [PropertyKeys.StageSelected.ToString ()] = stageName;
		properties [PropertyKeys.EndlessMode.ToString ()] = endlessMode;

		LogEvent (EventType.StageLaunched, properties);
	}

	public void LogGameOverSingle(int waveReached, double playTime, bool disconnected, int scoreOne, string playerNameOne)
	{
		
		Value properties = new Value ();
		properties [PropertyKeys.WaveReached.ToString ()] = waveReached;
		properties [PropertyKeys.PlayTime.ToString ()] = playTime;
		properties [PropertyKeys.Disconnected.ToString ()] = disconnected;
		properties [PropertyKeys.ScoreOne.ToString ()] = scoreOne;
		properties [PropertyKeys.PlayerNameOne.ToString ()] = playerNameOne;

		LogEvent (EventType.GameOverSingle, properties);
	}


	/// <summary>
	/// Sends the same fields as the single-player game over, plus the second player's score and
	/// name.
	/// </summary>
	public void LogGameOverMulti(int waveReached, double playTime, bool disconnected, int scoreOne, int scoreTwo, string playerNameOne, string playerNameTwo)
	{
		
		Value properties = new Value ();
		properties [PropertyKeys.WaveReached.ToString ()] = waveReached;
		properties [PropertyKeys.PlayTime.ToString ()] = playTime;
		properties [PropertyKeys.Disconnected.ToString ()] = disconnected;
		properties [PropertyKeys.ScoreOne.ToString ()] = scoreOne;
		properties [PropertyKeys.PlayerNameOne.ToString ()] = playerNameOne;
		properties [PropertyKeys.ScoreTwo.ToString ()] = scoreTwo;
		properties [PropertyKeys.PlayerNameTwo.ToString ()] = playerNameTwo;

		LogEvent (EventType.GameOverMulti, properties);
	}


	/// <summary>
	/// Sends only play time and the disconnected flag when a multiplayer round begins.
	/// </summary>
	public void LogMultiStartRound(double playTime, bool disconnected)
	{
		Value properties = new Value ();
		properties [PropertyKeys.PlayTime.ToString ()] = playTime;
		properties [PropertyKeys.Disconnected.ToString ()] = disconnected;

		LogEvent (EventType.MultiStartRound, properties);
	}

	public void LogPlayerDeath(string killedBy, int waveReached)
	{
		Value properties = new Value ();
		properties [PropertyKeys.KilledBy.ToString ()] = killedBy;
		properties [PropertyKeys.WaveReached.ToString ()] = waveReached;

		LogEvent (EventType.PlayerDeath, properties);
	}


	public void LogPowerUp(string powerUp, int waveReached)
	{
		Value properties = new Value ();
		properties [PropertyKeys.PowerUp.ToString ()] = powerUp;
		properties [PropertyKeys.WaveReached.ToString ()] = waveReached;

		LogEvent (EventType.PowerUp, properties);
	}

	
}
