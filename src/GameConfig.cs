using System.Reflection;

/// <summary>
/// Game settings behind God.config. The defaults ship in Resources/config.txt, one "name=value"
/// a line, each name a field below. Coins, lives and seconds are whole numbers.
/// </summary>
public class GameConfig {
	public int init_cash;
	public int continue_single_player_game;
	public int daily_rewards_tier_1;
	public int daily_rewards_tier_2;
	public int daily_rewards_tier_3;
	public int daily_rewards_tier_4;
	public int daily_rewards_tier_5;
	public int in_apps_tier_1;
	public int in_apps_tier_2;
	public int in_apps_tier_3;
	public int in_apps_tier_4;
	public int in_apps_tier_5;
	public int in_apps_tier_6;
	public int in_apps_vidas;	// extra lives the long-life purchase adds to the maximum
	public int init_lifes;
	public int init_max_lifes;
	public int time_per_life;	// seconds to regain one life
	public int re_tirar_ruleta;
	public int powerup_duelo_1;
	public int powerup_duelo_2;
	public int powerup_duelo_3;
	public int powerup_duelo_4;
	public int powerup_question_1;
	public int powerup_question_2;
	public int powerup_question_3;
	public int powerup_question_4;
	public int promocode_coins1;
	public int promocode_coins2;
	public int promocode_coins3;

	public GameConfig() {
		foreach (string line in GameStates.GetTextFile("config").Split('\n')) {
			int eq = line.IndexOf('=');
			if (eq < 0) {
				continue;
			}
			FieldInfo field = GetType().GetField(line.Substring(0, eq).Trim());
			if (field != null) {
				field.SetValue(this, int.Parse(line.Substring(eq + 1).Trim()));
			}
		}
	}

	/// <summary>
	/// The long-life purchase (Perfil.Longlife) raises the maximum by in_apps_vidas.
	/// </summary>
	public int getMaxLifes() {
		if (God.Perfil != null && God.Perfil.Longlife > 0) {
			return init_max_lifes + in_apps_vidas;
		}
		return init_max_lifes;
	}
}
