/*
 * Decides whether to show an interstitial at a named point in the game, using rules loaded as CSV
 * rows from the server when it answers with text, or else from a bundled text file. Awake keeps a
 * single persistent instance, records the session start, the minutes since the previous session
 * and the first install time, and starts the download. showInterstitial refuses within 30 seconds
 * of the last shown ad, then walks the rules in file order. The first matching rule whose
 * frequency pattern says show displays its ad, and a matching blocking rule that says not to show
 * ends the search.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InterstialManager : MonoBehaviour
{

    /// <summary>
    /// One parsed rule: platform and key point filters, minute ranges for install age, session age
    /// and time since the last session, a Y/N frequency pattern, and the networks with their zone
    /// ids to rotate through.
    /// </summary>
    public class InterstitialCondition
    {
        //"id,platform,key,time_since_install_from,time_since_install_to,time_since_session_start_from,time_since_session_start_to,time_since_last_session_from,time_since_last_session_to,frecuency,network,zone_id,blocking";
        public int id;
        public Platform platform;
        public KeyPoint key_point;
        public int minTimeSinceFirstInstall;
        public int maxTimeSinceFirstInstall;
        public int minTimeSinceSessionStart;
        public int maxTimeSinceSessionStart;
        public int minTimeSinceLastSession;
        public int maxTimeSinceLastSession;
        public string frecuency;
        public string[] networks;
        public string[] zoneIDs;
        public bool blocking;

        /// <summary>
        /// Position in the frecuency pattern for the next match. It advances on every match,
        /// whether shown or not.
        /// </summary>
        private int ocurrences;
        /// <summary>
        /// Index of the network that show uses next. It advances after each show and wraps around.
        /// </summary>
        private int current_network;

        public static InterstitialCondition Parse(string data)
        {
            // Expects at least 13 comma-separated columns in the order listed above. Blank time
            // columns become 0 for minimums and 10000000 for maximums, which leaves that bound
            // open.
            string[] columns = data.Split(",".ToCharArray());
            InterstitialCondition ic = new InterstitialCondition();
            ic.id = int.Parse(columns[0]);
            ic.platform = (Platform)System.Enum.Parse(typeof(Platform),columns[1]);
            ic.key_point = (KeyPoint)System.Enum.Parse(typeof(KeyPoint), columns[2]);
            if (columns[3] == string.Empty)
            {
                ic.minTimeSinceFirstInstall = 0;
            }
            else
            {
                ic.minTimeSinceFirstInstall = int.Parse(columns[3]);
            }
            if (columns[4] == string.Empty)
            {
                ic.maxTimeSinceFirstInstall = 10000000;
            }
            else
            {
                ic.maxTimeSinceFirstInstall = int.Parse(columns[4]);
            }
            if (columns[5] == string.Empty)
            {
                ic.minTimeSinceSessionStart = 0;
            }
            else
            {
                ic.minTimeSinceSessionStart = int.Parse(columns[5]);
            }
            if (columns[6] == string.Empty)
            {
                ic.maxTimeSinceSessionStart = 10000000;
            }
            else
            {
                ic.maxTimeSinceSessionStart = int.Parse(columns[6]);
            }
            if (columns[7] == string.Empty)
            {
                ic.minTimeSinceLastSession = 0;
            }
            else
            {
                ic.minTimeSinceLastSession = int.Parse(columns[7]);
            }
            if (columns[8] == string.Empty)
            {
                ic.maxTimeSinceLastSession = 10000000;
            }
            else
            {
                ic.maxTimeSinceLastSession = int.Parse(columns[8]);
            }
            ic.frecuency = columns[9];
            // Networks and zone ids are pipe-separated lists matched by position, so the first
            // zone id belongs to the first network.
            ic.networks = columns[10].Split("|".ToCharArray());
            ic.zoneIDs = columns[11].Split("|".ToCharArray());
            // Any value starting with an uppercase Y makes the rule blocking.
            ic.blocking = columns[12].StartsWith("Y");



            return ic;
        }

        /// <summary>
        /// All range checks are inclusive at both ends. A match then reads the pattern cyclically:
        /// with frecuency "YNN", the first, fourth and seventh matches return TrueAndShow and the
        /// others TrueAndNoShow. An empty pattern matches but never shows.
        /// </summary>
        public ConditionResult checkCondition(Platform p, KeyPoint k, int timeSinceFirstInstall, int timeSinceSessionStart, int timeSinceLastSession)
        {
            if (platform == p || platform == Platform.Any)
            {
                if (key_point == k || key_point == KeyPoint.Any)
                {
                    if (timeSinceFirstInstall >= minTimeSinceFirstInstall &&  timeSinceFirstInstall <= maxTimeSinceFirstInstall)
                    {
                        if (timeSinceSessionStart >= minTimeSinceSessionStart && timeSinceSessionStart <= maxTimeSinceSessionStart)
                        {
                            if (timeSinceLastSession >= minTimeSinceLastSession && timeSinceLastSession <= maxTimeSinceLastSession)
                            {
                                if (frecuency.Length > 0)
                                {
                                    // Taking the modulo before reading keeps the index within the
                                    // pattern.
                                    ocurrences = ocurrences % frecuency.Length;
                                    if (frecuency.Substring(ocurrences, 1) == "Y")
                                    {
                                        ocurrences++;
                                        return ConditionResult.TrueAndShow;
                                    }
                                    else
                                    {
                                        ocurrences++;
                                        return ConditionResult.TrueAndNoShow;
                                    }
                                }
                                else
                                {
                                    return ConditionResult.TrueAndNoShow;
                                }
                            }
                        }
                    }
                }
            }
            return ConditionResult.False;
        }

        /// <summary>
        /// Preloads each network's interstitial. Nothing is set up when the two lists differ in
        /// length, and videoad needs no preload.
        /// </summary>
        public void initAds()
        {
            if (zoneIDs.Length == networks.Length)
            {
                for (int i = 0; i < networks.Length; i++)
                {
                    if (networks[i] == "admob")
                    {
                        Banners.setupInterstitial(zoneIDs[i]);
                    }
                    else
                    {
                        if (networks[i] == "videoad")
                        {
                            continue;
                        }
                        else
                        {
                            if (networks[i] == "tappx")
                            {
                                TappxManagerUnity.instance.loadInterstitial();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rotates through the networks: with two entries, the first show uses the first network,
        /// the second show the second, and the third the first again. A videoad entry plays through
        /// AdVideoManager under the zone "interstitial_" plus its zone id.
        /// </summary>
        public void show()
        {
            if (zoneIDs.Length == networks.Length)
            {     
                if (networks[current_network] == "admob")
                {
                    Banners.showInterstitial(zoneIDs[current_network]);
                }
                else {
                    if (networks[current_network] == "videoad")
                    {
                        AdVideoManager.ShowInterstitialVideo("interstitial_" + zoneIDs[current_network]);
                    }
                    else
                    {
                        if (networks[current_network] == "tappx")
                        {
                            TappxManagerUnity.instance.interstitialShow();
                        }
                    }
                }
                current_network++;
                current_network = current_network % networks.Length;
            }
        }
    }

    /// <summary>
    /// Outcome of one rule check: matched and show, matched but skipped by the pattern, or not
    /// matched.
    /// </summary>
    public enum ConditionResult
    {
        TrueAndShow,
        TrueAndNoShow,
        False,
    }

    public enum KeyPoint
    {
        Any,
        PostGame,
        PreGame,
        GameDeadPoint,
        PostLoadScreen,
        InterNavigationScreen,
        PauseScreenExitGame,
        PauseScreenWait,
        PauseScreenContinue,
        IncentivedCriticGamePoint,
        IncentivedPreGameLost,
        IncentivedPreGame,
        IncentivedPrePurchase,
        IncentivedWaitPoint
    }

    public enum Platform
    {
        Any,
        GooglePlay,
        iOS,
        Amazon,
        WindowsPhone,
        UnityEditor
    }

    public static InterstialManager Instance;
    /// <summary>
    /// Minimum seconds between interstitials, measured from the time saved in showInterstitial.
    /// </summary>
    public static int FLOOD_PROTECTION = 30;//minimo 30 seconds entre banners
    /// <summary>
    /// Rules kept for the current platform, in file order. The list is null until the first load
    /// finishes, and showInterstitial returns false while it is.
    /// </summary>
    private static List<InterstitialCondition> conditionsList;
    private static System.DateTime session_start_time;
    /// <summary>
    /// Whole minutes between the previous session's start and this one's, 0 on the first run.
    /// </summary>
    private static int time_since_last_session;
    private static System.DateTime install_start_time;

    /// <summary>
    /// Fixed to GooglePlay in Awake, and rows for other platforms are dropped at load.
    /// </summary>
    private static Platform current_platform;

    void Awake()
    {
        // A second instance destroys itself, so the static state and the download stay with the
        // first.
        if (Instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(this.gameObject);
        current_platform = Platform.GooglePlay;
        Banners.inicializar();
        StartCoroutine(GetInterstitialsFromServer());

        session_start_time = System.DateTime.Now;
        string datetimelss = PlayerPrefs.GetString("last_session_start", string.Empty);
        if (datetimelss == string.Empty)
        {
            time_since_last_session = 0;
        }
        else
        {
            System.DateTime ldt = System.DateTime.Parse(datetimelss, System.Globalization.CultureInfo.InvariantCulture);
            // Truncated to whole minutes, e.g. a previous start 90.7 minutes ago gives 90.
            time_since_last_session = (int)(System.DateTime.Now - ldt).TotalMinutes;
        }
        
        // Overwritten after reading, so the next session measures from this session's start.
        PlayerPrefs.SetString("last_session_start", System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

        string installtime = PlayerPrefs.GetString("first_install_time", string.Empty);
        if (installtime == string.Empty)
        {
            install_start_time = System.DateTime.Now;
            // Saved only when absent, so the install time stays fixed across sessions.
            PlayerPrefs.SetString("first_install_time",install_start_time.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
        }
        else
        {
            install_start_time = System.DateTime.Parse(installtime, System.Globalization.CultureInfo.InvariantCulture);
        }

    }

    /// <summary>
    /// Example: with the last interstitial 29 seconds ago this returns true. At 30 or more seconds,
    /// or with no saved time, it returns false.
    /// </summary>
    public static bool isFloodProtected()
    {
        string lastInterstitialText = PlayerPrefs.GetString("last_interstitial_time", string.Empty);
        if (!string.IsNullOrEmpty(lastInterstitialText))
        {
            System.DateTime lastInterstitialTime = System.DateTime.Parse(lastInterstitialText, System.Globalization.CultureInfo.InvariantCulture);
            int seconds = (int)(System.DateTime.Now - lastInterstitialTime).TotalSeconds;
            if (seconds >= FLOOD_PROTECTION)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Times are whole minutes, truncated, to match the rule ranges. The flood check comes first,
    /// then rules are tested in order. A rule that is not blocking and does not say show lets later
    /// rules be tried. Each rule reached advances its pattern position on a match, so the order of
    /// rows changes which calls show.
    /// </summary>
    public static bool showInterstitial(KeyPoint keyp) {
        System.TimeSpan tsSessionStart = System.DateTime.Now - session_start_time;
        int timeSinceSessionStart = (int)tsSessionStart.TotalMinutes;
        System.TimeSpan tsInstall = System.DateTime.Now - install_start_time;
        int timeSinceFirstInstall = (int)tsInstall.TotalMinutes;

        if (isFloodProtected())
        {
            return false;
        }

        if (conditionsList == null)
        {
            return false;// no data !!
        }

        foreach (InterstitialCondition ic in conditionsList)
        {
            ConditionResult result = ic.checkCondition(current_platform, keyp, timeSinceFirstInstall, timeSinceSessionStart, time_since_last_session);
            if (result == ConditionResult.TrueAndShow)
            {
                // The time is saved before showing, so the 30-second window starts even when show
                // displays nothing, as it does when the network and zone lists differ in length.
                PlayerPrefs.SetString("last_interstitial_time",System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
                ic.show();
                return true;
            }
            else if (ic.blocking)
            {
                if (result == ConditionResult.TrueAndNoShow || result == ConditionResult.TrueAndShow)
                {
                    return false;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Replaces the whole list. Lines are split on newline, empty lines and lines starting with #
    /// are skipped, and rules for another platform are dropped before their networks are preloaded.
    /// </summary>
    public static void LoadConditionList(string data)
    {
        conditionsList = new List<InterstitialCondition>();
        if (!string.IsNullOrEmpty(data))
        {
            string[] rows = data.Split("\n".ToCharArray());
            for (int i = 0; i < rows.Length; i++)
            {
                if ((rows[i] != string.Empty) && (!rows[i].StartsWith("#")))
                {
                    InterstitialCondition ic = InterstitialCondition.Parse(rows[i]);
                    if ((ic.platform == Platform.Any || ic.platform==current_platform))
                    {
                        // Inicializar redes de publicidad.
                        ic.initAds();
                        conditionsList.Add(ic);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts from the bundled interstitials text and replaces it with the server reply only when
    /// the request has no error and the reply is not empty. Either way, the rules are loaded once
    /// the request ends.
    /// </summary>
    private IEnumerator GetInterstitialsFromServer()
    {
        string salida = GameStates.GetTextFile("interstitials");
        string url = "http://cloudsave.gamestudio.example/get_interstitials.php?g=pricemadness";

        WWW connector = new WWW(url);
        yield return connector;// operacion asincrona
        bool success = connector.error == null;
        if (success)
        {
            string result = connector.text;
            if (result != string.Empty)
            {
                salida = result;
            }
            else
            {
                Debug.LogError("Interstitials: Empty response from server. INTERSTITIALS_SERVER_CONFIG_NAME=pricemadness;");
            }
        }
        LoadConditionList(salida);
    }
}
