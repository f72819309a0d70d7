/*
 * Creates a persistent singleton before the first scene loads and builds two request URLs from a
 * game name, the device's unique identifier and a server address. It then hits the connect URL
 * every three minutes for the rest of the run. UpdateCCU fetches the count URL into CurrentCCU,
 * which Start sets to -1 and a failed request resets to -1.
 */
using UnityEngine;
using System.Collections;

public class NetStatistic : MonoBehaviour {

    private const string GAME_NAME = "KingdomWatcher";
    private static string CCU_URL = "http://{2}/api/Connect/{0}/{1}";
    private static string CCU_GET_URL = "http://{1}/api/ConnectCount/{0}";

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void Initialize()
    {
        // The CCU_SERVER environment variable overrides the built-in server, and the template
        // placeholders are filled here, once per run.
        string server = System.Environment.GetEnvironmentVariable("CCU_SERVER") ?? "203.0.113.10:5000";
        CCU_URL = string.Format(CCU_URL, GAME_NAME, SystemInfo.deviceUniqueIdentifier, server);
        CCU_GET_URL = string.Format(CCU_GET_URL, GAME_NAME, server);

        Instance = new GameObject("NetStatistic").AddComponent<NetStatistic>();
        DontDestroyOnLoad(Instance.gameObject);
    }

    public static NetStatistic Instance { get; private set; }

    public int CurrentCCU { get; private set; }

    IEnumerator Start () {
        CurrentCCU = -1;

        while(true)
        {
            WWW www = new WWW(CCU_URL);
            yield return www;
            yield return new WaitForSeconds(180f);
        }
	}

    /// <summary>
    /// Returns the Coroutine so callers such as CCUText can yield on it and read CurrentCCU
    /// afterwards.
    /// </summary>
    public Coroutine UpdateCCU()
    {
        return StartCoroutine(_UpdateCCU());
    }

    IEnumerator _UpdateCCU()
    {
        WWW www = new WWW(CCU_GET_URL);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            int value;
            // A reply that is not an integer leaves the previous value in place.
            if(int.TryParse(www.text, out value))
            {
                CurrentCCU = value;
            }
        }
        else
        {
            CurrentCCU = -1;
        }
    }
}
