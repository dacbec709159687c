// Game-server stand-in (stands in for the cloud-score server CloudScore calls; its
// GlobalScoresURL and RenmetraCloudSaveURL point here): scores.php (a=s store a score, a=lf
// friends' scores) and do.php (a=s save, a=l load, a=r resolve), keyed by game id g and
// Facebook id i. No session cookie: CloudScore sends none.
using System.Collections.Generic;
using System.Linq;

public partial class GameServer
{
	// CloudScore.CloudSaveSecret as the scene leaves it.
	const string CloudSecret = "CLOUD_SAVE_SECRET_PLACEHOLDER";

	readonly Dictionary<string, Dictionary<string, (string name, int score)>> cloudScores = new Dictionary<string, Dictionary<string, (string, int)>>();
	readonly Dictionary<string, CloudSave> cloudSaves = new Dictionary<string, CloudSave>();

	Reply Scores(Req r)
	{
		string g = r.S("g") ?? "", i = r.S("i") ?? "";
		if (!cloudScores.ContainsKey(g)) cloudScores[g] = new Dictionary<string, (string, int)>();
		Dictionary<string, (string name, int score)> table = cloudScores[g];
		switch (r.S("a"))
		{
			case "s":
				// h = md5(score + "_" + secret), as SendScoreAsync computes it; the best score is kept.
				if (i.Length == 0 || r.S("h") != Md5(r.S("d") + "_" + CloudSecret)) return Text("false");
				int d = r.I("d");
				(string name, int score) old;
				table[i] = (r.S("n") ?? "", table.TryGetValue(i, out old) ? System.Math.Max(old.score, d) : d);
				return Text("true");
			case "lf":
				// The player and the friends in fr, best first, page p of li; numbers as strings.
				HashSet<string> ids = new HashSet<string>((r.S("fr") ?? "").Split(',').Where(x => x.Length > 0)) { i };
				var ranked = table.Where(e => ids.Contains(e.Key)).OrderByDescending(e => e.Value.score).ThenBy(e => e.Key).ToList();
				int li = r.P.ContainsKey("li") ? System.Math.Max(1, r.I("li")) : 100;
				int rank = ranked.FindIndex(e => e.Key == i) + 1;
				return Json(new {
					userScore = (rank > 0 ? table[i].score : 0).ToString(), userRank = rank.ToString(),
					data = ranked.Skip(r.I("p") * li).Take(li).Select(e => new { user = new { id = e.Key, name = e.Value.name }, score = e.Value.score.ToString() }) });
		}
		return Text("false");
	}

	// A save whose version v is not above the stored one conflicts: the stored data stays and
	// a=l reports the conflict until a=r resolves it with the data the client chose.
	Reply CloudSave(Req r)
	{
		string key = (r.S("g") ?? "") + "|" + (r.S("i") ?? "");
		CloudSave save;
		cloudSaves.TryGetValue(key, out save);
		switch (r.S("a"))
		{
			case "s":
			case "r":
				if (r.S("h") != Md5(r.S("d") + "_" + CloudSecret)) return Text("false");
				if (save == null) save = cloudSaves[key] = new CloudSave();
				if (r.S("a") == "r" || r.I("v") > save.Version)
				{
					save.Version = r.S("a") == "r" ? save.Version + 1 : r.I("v");
					save.Data = r.S("d");
					save.Conflict = false;
				}
				else save.Conflict = true;
				return Text("true");
			case "l":
				if (save == null) return Json(new { found = "false" });
				return Json(new { found = "true", conflict = save.Conflict ? "true" : "false", version = save.Version.ToString(), data1 = save.Data });
		}
		return Text("false");
	}
}
