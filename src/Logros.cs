/*
 * Tracks tiered achievements. Awake builds a table of Logro entries keyed by string id, each with
 * per-tier thresholds, game-services IDs, icon paths and rewards. It then restores a per-tier
 * state (0 undone, 1 done, 2 paid) from PlayerPrefs JSON and maps it onto each Logro's dones,
 * paids and active fields. Game code feeds event counts through AddCountLogro; when the active
 * tier's threshold is met, CompletarLogro marks it done, saves state locally and to ServerData,
 * and queues an alert. CobrarLogro later pays the reward, reports to GameServicesBase and moves to
 * the next tier, re-checking the saved count so carried-over progress can complete it at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class Logros : MonoBehaviour
{
	/// <summary>
	/// These string ids are the keys of both logros and logrosDone and are part of each Logro's
	/// saved count key, so changing one detaches it from stored progress.
	/// </summary>
	public const string RegisterFB = "1";
	public const string WinInMulti = "2";
	public const string WinConsecutive = "3";
	public const string SinglePoints = "4";
	public const string RightResp = "5";
	public const string Entertaintment = "6";
	public const string Tech = "7";
	public const string Sport = "8";
	public const string Trend = "9";
	public const string Vehicle = "10";
	public const string Home = "11";
	public const string WinDuel = "12";
	public const string RankingPoints = "13";
	public const string HitInDuel = "14";
	public const string Level = "15";
	public const string Rate = "16";
	public const string BestOfYourFriends = "17";
	
	/// <summary>
	/// Definitions keyed by id, rebuilt on every Awake; each Logro's dones, paids and active fields
	/// carry the runtime state.
	/// </summary>
	public Dictionary<string, Logro> logros;
	/// <summary>
	/// Per id, one state per tier (LOGRO_STATE_UNDONE, DONE or PAID); this whole dictionary is what
	/// gets serialized to PlayerPrefs and ServerData.
	/// </summary>
	public Dictionary<string, List<int>> logrosDone;
    /// <summary>
    /// Achievements whose alert window is running; only its count matters, to chain endLogroProcess
    /// timers.
    /// </summary>
    List<Logro> showRow;

    /// <summary>
    /// Same key is used for the PlayerPrefs string and for the ServerData value.
    /// </summary>
    private string KEY_LOGROS_DONE = "logrosDone";

	GameObject instance;

    public void Awake()
	{
		logros = new Dictionary<string, Logro> ();
		// Single-step entries use a threshold of 0, so any Add call that leaves the count
		// non-negative reports the tier reached.
		logros.Add (RegisterFB, new Logro(RegisterFB, new List<int> { 0 },
			new List<string>{ "CgkI2aTBrbgPEAIQAQ" },
			new List<string>{ "Textures/Achievements/icon01" }, new List<int>{4}));
		
		// The lists run in parallel: index i of thresholds, IDs, icons and rewards all describe
		// tier i. Here 5 multiplayer events complete tier 0 with reward 4, and 500 complete tier 4
		// with reward 28.
		logros.Add (WinInMulti, new Logro(WinInMulti, new List<int> { 5, 10, 25, 100, 500 }, 
			new List<string>{
"CgkI2aTBrbgPEAIQAg",
"CgkI2aTBrbgPEAIQAw",
"CgkI2aTBrbgPEAIQBA",
"CgkI2aTBrbgPEAIQBQ",
"CgkI2aTBrbgPEAIQBg"
		},
			new List<string>{
"Textures/Achievements/icon02",
"Textures/Achievements/icon03",
"Textures/Achievements/icon04",
"Textures/Achievements/icon05",
"Textures/Achievements/icon06"
		}, new List<int>{ 4, 4, 8, 12, 28} ));
		
		logros.Add (WinConsecutive, new Logro(WinConsecutive, new List<int> { 5, 10, 25, 50, 100 }, 
			new List<string>{
"CgkI2aTBrbgPEAIQBw",
"CgkI2aTBrbgPEAIQCA",
"CgkI2aTBrbgPEAIQCQ",
"CgkI2aTBrbgPEAIQCg",
"CgkI2aTBrbgPEAIQCw"
		},
			new List<string>{
			
"Textures/Achievements/icon07",
"Textures/Achievements/icon08",
"Textures/Achievements/icon09",
"Textures/Achievements/icon10",
"Textures/Achievements/icon11"

		}, new List<int>{ 4, 4, 8, 12, 28}));
		
		logros.Add (SinglePoints, new Logro(SinglePoints, new List<int> { 5, 10, 25, 100, 500 }, 
			new List<string>{
"CgkI2aTBrbgPEAIQDA",
"CgkI2aTBrbgPEAIQDQ",
"CgkI2aTBrbgPEAIQDg",
"CgkI2aTBrbgPEAIQDw",
"CgkI2aTBrbgPEAIQEA"
},
			new List<string>{
			
"Textures/Achievements/icon12",
"Textures/Achievements/icon13",
"Textures/Achievements/icon14",
"Textures/Achievements/icon15",
"Textures/Achievements/icon16"	
		}, new List<int>{ 4, 4, 8, 12, 28} ));
		
		logros.Add (RightResp, new Logro(RightResp, new List<int> { 25, 50, 100, 250, 500 }, 
			new List<string>{
"CgkI2aTBrbgPEAIQEQ",
"CgkI2aTBrbgPEAIQEg",
"CgkI2aTBrbgPEAIQEw",
"CgkI2aTBrbgPEAIQFA",
"CgkI2aTBrbgPEAIQFQ"
},
			new List<string>{
"Textures/Achievements/icon17",
"Textures/Achievements/icon18",
"Textures/Achievements/icon19",
"Textures/Achievements/icon20",
"Textures/Achievements/icon21"
		}, new List<int>{ 4, 4, 8, 12, 28}));
		
		logros.Add (Entertaintment, new Logro(Entertaintment, new List<int> { 5, 10, 25, 50, 100 }, 
			new List<string>{
"CgkI2aTBrbgPEAIQFg",
"CgkI2aTBrbgPEAIQFw",
"CgkI2aTBrbgPEAIQGA",
"CgkI2aTBrbgPEAIQGQ",
"CgkI2aTBrbgPEAIQGg"
},
			new List<string>{
"Textures/Achievements/icon22",
"Textures/Achievements/icon23",
"Textures/Achievements/icon24",
"Textures/Achievements/icon25",
"Textures/Achievements/icon26"

		}, new List<int>{ 4, 4, 8, 12, 28}));
		

		logros.Add (Tech, new Logro(Tech, new List<int> { 5, 10, 25, 50, 100 }, 
			new List<string>{
"CgkI2aTBrbgPEAIQGw",
"CgkI2aTBrbgPEAIQHA",
"CgkI2aTBrbgPEAIQHQ",
"CgkI2aTBrbgPEAIQHg",
"CgkI2aTBrbgPEAIQHw"
},
			new List<string>{
"Textures/Achievements/icon27",
"Textures/Achievements/icon28",
"Textures/Achievements/icon29",
"Textures/Achievements/icon30",
"Textures/Achievements/icon31"
		}, new List<int>{ 4, 4, 8, 12, 28} ));
		
		logros.Add (Sport, new Logro(Sport, new List<int> { 5, 10, 25, 50, 100 }, 
			new List<string>{
"CgkI2aTBrbgPEAIQIA",
"CgkI2aTBrbgPEAIQIQ",
"CgkI2aTBrbgPEAIQIg",
"CgkI2aTBrbgPEAIQIw",
"CgkI2aTBrbgPEAIQJA"

},
			new List<string>{
"Textures/Achievements/icon32",
"Textures/Achievements/icon33",
"Textures/Achievements/icon34",
"Textures/Achievements/icon35",
"Textures/Achievements/icon36"
		}, new List<int>{ 4, 4, 8, 12, 28}));
		
		logros.Add (Trend, new Logro(Trend, new List<int> { 5, 10, 25, 50, 100 }, 
			new List<string>{
"CgkI2aTBrbgPEAIQJQ",
"CgkI2aTBrbgPEAIQJg",
"CgkI2aTBrbgPEAIQJw",
"CgkI2aTBrbgPEAIQKA",
"CgkI2aTBrbgPEAIQKQ"
},
			new List<string>{
"Textures/Achievements/icon37",
"Textures/Achievements/icon38",
"Textures/Achievements/icon39",
"Textures/Achievements/icon40",
"Textures/Achievements/icon41"
		}, new List<int>{ 4, 4, 8, 12, 28}));
		
		logros.Add (Vehicle, new Logro(Vehicle, new List<int> { 5, 10, 25, 50, 100 }, 
			new List<string>{
				"CgkI2aTBrbgPEAIQKg",
			"CgkI2aTBrbgPEAIQKw",
			"CgkI2aTBrbgPEAIQLA",
			"CgkI2aTBrbgPEAIQLQ",
			"CgkI2aTBrbgPEAIQLg"
},
			new List<string>{
"Textures/Achievements/icon42",
"Textures/Achievements/icon43",
"Textures/Achievements/icon44",
"Textures/Achievements/icon45",
"Textures/Achievements/icon46"
		}, new List<int>{ 4, 4, 8, 12, 28}));
		
		logros.Add (Home, new Logro(Home, new List<int> { 5, 10, 25, 50, 100 }, 
			new List<string>{
"CgkI2aTBrbgPEAIQLw",
"CgkI2aTBrbgPEAIQMA",
"CgkI2aTBrbgPEAIQMQ",
"CgkI2aTBrbgPEAIQMg",
"CgkI2aTBrbgPEAIQMw"
},
			new List<string>{
"Textures/Achievements/icon47",
"Textures/Achievements/icon48",
"Textures/Achievements/icon49",
"Textures/Achievements/icon50",
"Textures/Achievements/icon51"
		}, new List<int>{ 4, 4, 8, 12, 28}));
		
		logros.Add (WinDuel, new Logro(WinDuel, new List<int> { 1, 5, 10, 25, 50 }, 
			new List<string>{
"CgkI2aTBrbgPEAIQNA",
"CgkI2aTBrbgPEAIQNQ",
"CgkI2aTBrbgPEAIQNg",
"CgkI2aTBrbgPEAIQNw",
"CgkI2aTBrbgPEAIQOA"
},
			new List<string>{
"Textures/Achievements/icon52",
"Textures/Achievements/icon53",
"Textures/Achievements/icon54",
"Textures/Achievements/icon55",
"Textures/Achievements/icon56"

		}, new List<int>{ 4, 4, 8, 12, 28}));
		
		logros.Add (RankingPoints, new Logro(RankingPoints, new List<int> { 50, 100, 250, 500, 1000 }, 
			new List<string>{
"CgkI2aTBrbgPEAIQOQ",
"CgkI2aTBrbgPEAIQOg",
"CgkI2aTBrbgPEAIQOw",
"CgkI2aTBrbgPEAIQPA",
"CgkI2aTBrbgPEAIQPQ"
},
			new List<string>{
"Textures/Achievements/icon57",
"Textures/Achievements/icon58",
"Textures/Achievements/icon59",
"Textures/Achievements/icon60",
"Textures/Achievements/icon61"	
		}, new List<int>{ 4, 4, 8, 12, 28}));
		
		logros.Add (HitInDuel, new Logro(HitInDuel, new List<int> { 0 },
			new List<string>{
"CgkI2aTBrbgPEAIQPg"	
},
			new List<string>{
"Textures/Achievements/icon62"
		}, new List<int>{4}));
		
		logros.Add (Level, new Logro(Level, new List<int> { 5, 15, 25, 50, 100 }, 
			new List<string>{
"CgkI2aTBrbgPEAIQPw",
"CgkI2aTBrbgPEAIQQA",
"CgkI2aTBrbgPEAIQQQ",
"CgkI2aTBrbgPEAIQQg",
"CgkI2aTBrbgPEAIQQw"
},
			new List<string>{
			"Textures/Achievements/icon63",
"Textures/Achievements/icon64",
"Textures/Achievements/icon65",
"Textures/Achievements/icon66",
"Textures/Achievements/icon67"
		}, new List<int>{ 4, 4, 8, 12, 28}));
		
		logros.Add (Rate, new Logro(Rate, new List<int> { 10, 25, 50, 100, 500 }, 
			new List<string>{
"CgkI2aTBrbgPEAIQRA",
"CgkI2aTBrbgPEAIQRQ",
"CgkI2aTBrbgPEAIQRg",
"CgkI2aTBrbgPEAIQRw",
"CgkI2aTBrbgPEAIQSA"
},
			new List<string>{
			"Textures/Achievements/icon68",
"Textures/Achievements/icon69",
"Textures/Achievements/icon70",
"Textures/Achievements/icon71",
"Textures/Achievements/icon72"		
		}, new List<int>{ 4, 4, 8, 12, 28}));
		
		logros.Add (BestOfYourFriends, new Logro(BestOfYourFriends, new List<int> { 0 },
			new List<string>{
"CgkI2aTBrbgPEAIQSQ"
},
			new List<string>{
"Textures/Achievements/icon73"
		}, new List<int>{12}));



		showRow = new List<Logro> ();
        // cargo 
        var logrosDoneStr = PlayerPrefs.GetString(KEY_LOGROS_DONE, string.Empty);
        // Nothing saved yields an empty dictionary; otherwise the JSON from earlier sessions is
        // parsed.
        if (logrosDoneStr == string.Empty)
        {
            logrosDone = new Dictionary<string, List<int>>();
        }
        else
        {
            logrosDone = Utils.GetFromJson<Dictionary<string, List<int>>>(logrosDoneStr);
        }
        // Must run after logros is filled, since it writes the stored states onto those entries.
        updateLogrosState();
	}

    /// <summary>
    /// Replaces local state with the server copy when the reply is a non-empty string; a null or
    /// empty reply leaves local state as it is.
    /// </summary>
    public void updateLogrosFromUser()
    {
        ServerData.getKeyValue(KEY_LOGROS_DONE, (lgd) =>
        {
            if (lgd != null)
            {
                var str_data = lgd.ToString();
                if (!string.IsNullOrEmpty(str_data))
                {
                    logrosDone = Utils.GetFromJson<Dictionary<string, List<int>>>(str_data);
                    updateLogrosState();
                }
            }
        });
    }

    private bool logros_initialized;
    /// <summary>
    /// Rebuilds each Logro's flags from logrosDone. active ends as the number of paid tiers,
    /// pointing at the first unpaid one; e.g. states [2,2,1,0,0] set dones for tiers 0 to 2, paids
    /// for 0 and 1, and active 2. Ids absent from logros are skipped, and ids absent from
    /// logrosDone keep their defaults. It also sets logros_initialized, which CompletarLogro waits
    /// for.
    /// </summary>
    public void updateLogrosState()
    {
        if (logrosDone != null)
        {
            foreach (var key in logrosDone.Keys)
            {
                if (!logros.ContainsKey(key)) continue;
                var l = logros[key];
                var list = logrosDone[key];
                l.active = 0;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] >= LOGRO_STATE_DONE)
                        l.dones[i] = true;
                    if (list[i] >= LOGRO_STATE_PAID)
                    {
                        l.paids[i] = true;
                        l.active++;
                    }
                }
                // With every tier paid, active is pulled back to the last index so it stays in
                // range; e.g. five paid tiers give active 4.
                if (l.active == l.tier.Count)
                {
                    l.active--; // para mostrar la barra en infinito, en la ultima tier
                }
            }
        }
        else
        {
            logrosDone = new Dictionary<string, List<int>>();
        }
        logros_initialized = true;
    }

    #region acciones de logros
    /// <summary>
    /// Marks the active tier done at most once: it returns for unknown ids, before
    /// updateLogrosState has run, when active is past the last tier, or when that tier is already
    /// done.
    /// </summary>
    public void CompletarLogro(string id_logro)
    {
        if (!logros.ContainsKey(id_logro) || !logros_initialized) return;
        var l = logros[id_logro];
        if (l.dones.Count <= l.active || l.dones[l.active]) return;
        // logro completo
        God.ui.showAlertAchievement(l);
        
		l.dones[l.active] = true;
		// agrego/actualizo el estado del logro en este usuario/dispositivo
        if (!logrosDone.ContainsKey(id_logro))
        {
            // A new entry starts with every tier undone and only the active tier set to done.
            List<int> list = new List<int>();
            for (int i = 0; i < l.tier.Count; i++)
            {
                list.Add(LOGRO_STATE_UNDONE);
            }
            list[l.active] = LOGRO_STATE_DONE; // marco como logro hecho
            logrosDone.Add(id_logro, list);
        }
        else
        {
            // Max keeps a PAID state from being lowered back to DONE.
            logrosDone[id_logro][l.active] = Mathf.Max(LOGRO_STATE_DONE, logrosDone[id_logro][l.active]);
        }
        
        // Both stores receive the whole dictionary after every change.
        PlayerPrefs.SetString(KEY_LOGROS_DONE, Utils.GetJsonFromClass(logrosDone));
        ServerData.setKeyValue(KEY_LOGROS_DONE, logrosDone);
        
        showRow.Add(l);
        // Only the first queued entry starts a 5.5 second timer; later ones join the queue and
        // endLogroProcess chains timers until it is empty.
        if (showRow.Count == 1)
        {
            Invoke("endLogroProcess", 5.5f);
        }

        // Shows the profile alert icon while any achievement has its current tier done but unpaid.
        God.ui.header.profile.transform.FindChild("IconAlert").gameObject.SetActive(God.logros.anyUnpaidLogro());

    }	
    
	/// <summary>
	/// Drops the oldest entry and reschedules itself while entries remain, so N queued entries take
	/// N times 5.5 seconds to clear.
	/// </summary>
	private void endLogroProcess(){
        showRow.RemoveAt(0);
        if (showRow.Count > 0)
        {
            Invoke("endLogroProcess", 5.5f);
        }
	}

    /// <summary>
    /// Ordered so that &gt;= comparisons work: a paid tier also counts as done.
    /// </summary>
    public static int LOGRO_STATE_UNDONE = 0;
    public static int LOGRO_STATE_DONE = 1;
    public static int LOGRO_STATE_PAID = 2;
    /// <summary>
    /// Pays the active tier: marks it paid, stores state 2, awards the tier's reward through
    /// God.cash, saves locally and to the server, and reports the game-services ID. A tier already
    /// paid returns at once.
    /// </summary>
    public void CobrarLogro(string id_logro)
    {
        var l = logros[id_logro];
        if (l.paids[l.active]) return;
		
        l.paids[l.active] = true;
        // Creates the list when the id has no entry or a null one, so the indexed write below has
        // a target.
        if (!logrosDone.ContainsKey(id_logro) || logrosDone[id_logro] == null)
        {
            List<int> list = new List<int>();
            for (int i = 0; i < l.tier.Count; i++)
            {
                list.Add(LOGRO_STATE_UNDONE);
            }
            logrosDone[id_logro] = list;
        }

        logrosDone[id_logro][l.active] = LOGRO_STATE_PAID;
        God.cash.awardCash(l.rewards[l.active]);
        PlayerPrefs.SetString(KEY_LOGROS_DONE, Utils.GetJsonFromClass(logrosDone));
        ServerData.setKeyValue(KEY_LOGROS_DONE, logrosDone);

        GameServicesBase.setAchievement(l.gsLogro[l.active]);
        // The amount reported is twice the tier threshold, e.g. 50 for a threshold of 25.
        GameServicesBase.addAchievement(l.gsLogro[l.active], l.tier[l.active] * 2);
		// paso al siguiente tier
		if (l.active + 1 < l.tier.Count)
        {
            // Adding 0 after advancing re-tests the saved count against the new threshold; e.g. a
            // count of 12 after paying the 5 tier completes the 10 tier straight away.
            l.active++;
            AddCountLogro(l.id, 0);
        }
	}
	
    /// <summary>
    /// Adds num to the Logro's stored count and completes the active tier when Add reports the
    /// threshold met; id_logro must be a key in logros.
    /// </summary>
    public void AddCountLogro(string id_logro, int num)
    {
		Logro l = logros[id_logro];
        if (l.Add(num) )
		{
            CompletarLogro(id_logro);
		}
	}

    bool settedLevel = false;
    /// <summary>
    /// Only the first call per instance counts. It brings the stored count up to lvl, and level 0 is
    /// counted as 1.
    /// </summary>
    public void setLevel(int lvl)
    {
        if (!settedLevel)
        {
            if (lvl == 0) 
                lvl = 1;
            // Adds only the difference from the saved count, so the count becomes lvl; e.g. count
            // 3 and lvl 7 adds 4, and a smaller lvl adds a negative amount.
            AddCountLogro(Level, lvl - logros[Level].Count);
            settedLevel = true;
        }
    }

    #endregion acciones de logros

    /// <summary>
    /// For each achievement, checks the active tier, or the last tier when active is past the end,
    /// and returns true on the first that is done but unpaid.
    /// </summary>
    public bool anyUnpaidLogro()
    {
        foreach (var k in logros.Keys)
        {
            var l = logros[k];
            bool done = l.active < l.dones.Count ? l.dones[l.active] : l.dones[l.dones.Count - 1];
            bool paid = l.active < l.paids.Count ? l.paids[l.active] : l.paids[l.paids.Count - 1];
            if (done && (!paid))
                return true;
        }
        return false;
    }
}

#region Clase Logro
/// <summary>
/// One achievement's definition plus its progress; gsLogro, rewards and imgs are indexed by the
/// same tier index as tier, dones and paids.
/// </summary>
[System.Serializable]
public class Logro
{
	#region vars

	public string id;
	public string title;
	public string description;
    /// <summary>
    /// Running event total across all tiers; paying a tier does not reset it.
    /// </summary>
    private int count = 0;
	public List<int> tier; //number of events required to be completed to get the achievement
	public List<string> gsLogro; //gs achievement IDs
	public List<int> rewards; // monedas del juego

    // control
    public List<bool> dones; // seteados a true cuando el logro se completa
    public List<bool> paids; // seteados a true cuando se cobra el logro
    /// <summary>
    /// Index into all the parallel lists.
    /// </summary>
    public int active; // tier en el que estamos, marca la barra de progreso

    public List<string> imgs;

    #endregion vars

    #region Logro Methods

    /// <summary>
    /// Starts with every tier undone and unpaid and loads this id's saved count; updateLogrosState
    /// later overwrites dones, paids and active from stored state.
    /// </summary>
    public Logro(string id, List<int> tiers, List<string> gsLogro, List<string> images, List<int> rewards)
	{
        this.id = id;

        this.tier = tiers;
        this.gsLogro = gsLogro;
        this.rewards = rewards;

        dones = new List<bool>();
        paids = new List<bool>();
        for (int i = 0; i < tiers.Count; i++)
        {
            dones.Add(false);
            paids.Add(false);
        }

        imgs = images;
        count = PlayerPrefsEncrypted.GetInt("pricemadness-logros-" + id, 0); //se carga la cuenta guardada
    }

    public int Count
    {
        get { return count; }
    }

	/// <summary>
	/// Adds to the count, saves it under this id's key, and returns true when active is past the
	/// last tier or the count reaches the active threshold. It can return true for a tier already
	/// done; CompletarLogro ignores that case.
	/// </summary>
	public bool Add(int num)
	{
		count += num;

        //save
		PlayerPrefsEncrypted.SetInt ("pricemadness-logros-" + id, count);

        //check tier
        return (active >= tier.Count) || (count >= tier[active]);
    }

    #endregion Logro Methods

}
#endregion Clase Logro
