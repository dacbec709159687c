/*
 * Holds a count for each of the five power-up ids, all starting at zero. Awarding and spending
 * change one count and save the state both through God.gameStates and to ServerData. initFromUser
 * asks the server and replaces the dictionary when a non-null value arrives.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerUps {
	
    public static int POWERUP_RULETA = 0;
    public static int POWERUP_50 = 1;
    public static int POWERUP_TIEMPO = 2;
    public static int POWERUP_OTRO = 3;
    public static int POWERUP_RETRY = 4;

	public Dictionary<int, int> quantities;

    private static string SERVER_POWERS_KEY = "powerups";

    public PowerUps()
    {
        quantities = new Dictionary<int, int>();
        quantities.Add(POWERUP_RULETA, 0);
        quantities.Add(POWERUP_50, 0);
        quantities.Add(POWERUP_TIEMPO, 0);
        quantities.Add(POWERUP_OTRO, 0);
        quantities.Add(POWERUP_RETRY, 0);

    }

    public void initFromUser()
    {
        loadPowersFromServer();
    }

    /// <summary>
    /// Only opens the confirmation popup and logs the answer; no count changes here.
    /// </summary>
    public void usePowerUp(int powerup)
    {
        God.popups.OpenPopup(God.popups.confirmation, (istrue) =>
        {
            if (istrue)
            {
                Debug.Log("TRUE");
            }
            else
            {
                Debug.Log("FALSE");
            }
        }, null);

    }

    public void spendPowerUp(int powerup){

        // Unknown ids and zero counts are ignored, so a count never goes below zero.
        if (quantities.ContainsKey(powerup) && quantities[powerup] > 0)
        {
            quantities[powerup]--;
            savePowersUps();
        }
	}

    public void awardPowerUp(int powerup)
    {
		// Ids other than the five added in the constructor are ignored rather than added.
		if (quantities.ContainsKey (powerup)) {
			quantities [powerup] ++;
			savePowersUps ();
		}
	}

	private void savePowersUps()
	{
		// The local copy goes to the game state store under a fixed name; the server copy is the
		// quantities dictionary alone.
		God.gameStates.SaveState ("powerups", God.powerups);
        ServerData.setKeyValue(SERVER_POWERS_KEY, quantities);
	}

	private void loadPowersFromServer(){
		// A null reply keeps current counts; otherwise the whole dictionary is replaced by the
		// parsed server data.
		ServerData.getKeyValue(SERVER_POWERS_KEY, powersVal => {
			if( powersVal != null )
			{
                quantities = God.gameStates.LoadStateFromJson<Dictionary<int, int>>(powersVal.ToString());
			}
		});
    }
}
