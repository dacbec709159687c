/*
 * Holds the player's profile: ids for social, device and notification services, name, picture,
 * store, a perk flag, and XP with level. Friends and opponents can also be wrapped through the
 * Camigo and Coponente constructors. XP is stored in encrypted player prefs per profile id and
 * loaded lazily; darXP adds XP, levels up at a threshold, and reports level-ups to the server and
 * to push tags. RankingData is a plain container for a ranking list with the player's position,
 * score and error fields.
 */
using UnityEngine;
using System.Collections.Generic;

using Newtonsoft.Json;

//------------------------------------------------ CLASS RESPONSIVE DATA ------------------------------------------------//
#region profileData
[System.Serializable]
public class ProfileData
{
    //Values for local
    private int id = 0;
    private string name = null;
    private string image = null;
    private string store = null;
    private int longlife = 0;
    /// <summary>
    /// Public field; the other values are private fields reached through properties.
    /// </summary>
    public string Cookie = string.Empty;

    //Values for server
    private string facebookId = string.Empty;
    private string googleId = string.Empty;
    private string mobileId = string.Empty;

    //Values for notifications
    private string notId = string.Empty;
    private int notificate = 1;
    
    //Values in helper class
    [JsonIgnore]
    private Texture2D profileImage = null;

    //Values about xp and levels
    private int xp = -1;
    /// <summary>
    /// xp starts at -1, meaning not yet loaded; XP and darXP read it from prefs on first use.
    /// </summary>
    private int level = 1;

    public ProfileData()
    {
        // The default picture is set only when the image registry exists.
        if (God.images != null) {
            this.ProfileImage = God.images.get("FacebookDefault");
        }
    }

    public ProfileData(Camigo am)
    {
        this.id = am.id;
		this.name = am.nombre;
        this.level = am.nivel;

		// Assigns the field, not Image, so no picture fetch starts for profiles built this way.
		this.image = am.url;
    }

    public ProfileData(Coponente op)
    {
        this.id = op.id;
        this.name = op.nombre;
        this.level = op.nivel;

        this.image = op.imageUrl;
    }

    public int Id
    {
        get { return this.id; }
        set { this.id = value; }
    }

    public string FacebookID
    {
        get { return this.facebookId; }
        set { this.facebookId = value; }
    }

    public string GoogleID
    {
        get { return this.googleId; }
        set { this.googleId = value; }
    }

    public string MobileID
    {
        get { return this.mobileId; }
        set { this.mobileId = value; }
    }

    public string NotID
    {
        get { return this.notId;  }
        set { this.notId = value; }
    }

    public int Notificate
    {
        get { return this.notificate; }
        set { notificate = value; }
    }
    
    public string Name
    {
        get { return this.name; }
        set { this.name = value; }
    }

    [JsonIgnore]
    public Texture2D ProfileImage
    {
        get { return this.profileImage;  }
        set { this.profileImage = value; }
    }

    public string Image {
        get { return this.image; }
        set {
            this.image = value;
            // Each assignment starts an asynchronous fetch and replaces ProfileImage with the
            // returned texture when it arrives.
            God.connection.fetchImage(this.Image, (tex, success) => {
                this.ProfileImage = tex;
            });
        }

    }

    public int XP
    {
        get {
            if (this.xp < 0) {
                // Keyed by profile id, e.g. id 42 reads "42_xp_data", so Id must be set before the
                // first read.
                this.xp = PlayerPrefsEncrypted.GetInt(this.Id + "_xp_data", 0);
            }
            return this.xp;
        }
        set { this.xp = value; }
    }

    public int Level
    {
        get { return this.level; }
        set { this.level = value; }
    }

    public string Store
    {
        get { return this.store; }
        set { this.store = value; }
    }

    public int Longlife
    {
        get { return this.longlife; }
        set { this.longlife = value; }
    }

    public int xpToLevelUp()
    {
        // Rises by 20 per level: level 1 needs 60, level 2 needs 80, level 3 needs 100.
        return (this.level * 2 - 1) * 10 + 50;
    }

    public void darXP(int xd_to_add)
    {
        // Unlike the XP getter, a stored 0 also triggers a reload here.
        if (this.xp <= 0) {
            this.xp = PlayerPrefsEncrypted.GetInt(this.id + "_xp_data", 0);
        }

        // Reaching the threshold exactly also levels up.
        if (this.xp + xd_to_add < xpToLevelUp()) {
            this.xp += xd_to_add;
            God.logros.AddCountLogro(Logros.RankingPoints, xd_to_add);
        }
        else {
            // Surplus XP is dropped; at level 1 with 55 XP, adding 10 reaches 65, which resets XP
            // to 0 and moves to level 2.
            this.xp = 0;
            this.level++;
            God.logros.AddCountLogro(Logros.Level, 1);
            God.popups.OpenPopup(God.popups.levelUp);
            
            Dictionary<string, string> postData = new Dictionary<string, string>();
            postData.Add("acc", "add_level");

            God.connection.postUrl(Connection.precioUrl + "set.php", postData, (string text, bool success) => {
                Debug.Log(success + " :" + text);
                if (success) {
                    // The push tag is updated only after the server accepts the level-up.
                    God.serverNotifications.sendTag("userLevel", this.level + string.Empty);
                }
            });
        }

        // Saved on both paths under the same per-id key.
        PlayerPrefsEncrypted.SetInt(id + "_xp_data", xp);
    }

    public bool isSocialConnected()
    {
        // True when either a Facebook or a Google id is present.
        return !string.IsNullOrEmpty(this.FacebookID) || !string.IsNullOrEmpty(this.GoogleID);
    }
}

#endregion profileData
//-------------------------------------------- END CLASS RESPONSIVE DATA ------------------------------------------------//

//-------------------------------------------- CLASS RANKING DATA ------------------------------------------------//
#region RankingData
public class RankingData
{
    public List<UserRanking> ranking;
    public double pos;
    public double score;
    
    public string error;
    public string error_code;

    public RankingData() { }
}

#endregion
//------------------------------------------ END CLASS RANKING DATE ----------------------------------------------//
