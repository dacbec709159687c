using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Match and answer counters for the profile, saved through God.gameStates under "stats" (one
/// value per counter name) and loaded when made, so God makes gameStates before this.
/// </summary>
public class StatsController {
	/// <summary>
	/// Same ids as CDatosApp's categories. JUGUETES is counted in the Vehiculos counters.
	/// </summary>
	public enum CategoryType { DUELO, ENTRETENIMIENTO, TECNOLOGIA, DEPORTES, MODA, JUGUETES, HOGAR }

	private static string STATS_KEY = "stats";

	public float numPartidas;
	public float winsPartidas;
	public float numRespuestas;
	public float winRespuestas;
	public float numEntretenimiento;
	public float winEntretenimiento;
	public float numTecnologia;
	public float winTecnologia;
	public float numDeportes;
	public float winDeportes;
	public float numModa;
	public float winModa;
	public float numVehiculos;
	public float winVehiculos;
	public float numHogar;
	public float winHogar;

	public StatsController() {
		Dictionary<string, float> saved = God.gameStates.LoadState<Dictionary<string, float>>(STATS_KEY);
		if (saved == null) {
			return;
		}
		foreach (FieldInfo f in GetType().GetFields()) {
			if (saved.ContainsKey(f.Name)) {
				f.SetValue(this, saved[f.Name]);
			}
		}
	}

	public void saveStats() {
		Dictionary<string, float> values = new Dictionary<string, float>();
		foreach (FieldInfo f in GetType().GetFields()) {
			values[f.Name] = (float) f.GetValue(this);
		}
		God.gameStates.SaveState(STATS_KEY, values);
	}

	public void responderPregunta(CategoryType category, bool success) {
		int win = success ? 1 : 0;
		numRespuestas++;
		winRespuestas += win;
		switch (category) {
		case CategoryType.ENTRETENIMIENTO:	numEntretenimiento++;	winEntretenimiento += win;	break;
		case CategoryType.TECNOLOGIA:		numTecnologia++;		winTecnologia += win;		break;
		case CategoryType.DEPORTES:			numDeportes++;			winDeportes += win;			break;
		case CategoryType.MODA:				numModa++;				winModa += win;				break;
		case CategoryType.JUGUETES:			numVehiculos++;			winVehiculos += win;		break;
		case CategoryType.HOGAR:			numHogar++;				winHogar += win;			break;
		}
		saveStats();
	}

	/// <summary>
	/// True when the category has answers and its success rate is the lowest of the categories
	/// with answers (at least one other to compare with). The duel (0) is never the worst.
	/// </summary>
	public bool isWorstCategory(int id) {
		float[] mine = counts(id);
		if (mine == null || mine[0] == 0) {
			return false;
		}
		bool compared = false;
		for (int i = 1; i <= 6; i++) {
			float[] other = counts(i);
			if (i == id || other[0] == 0) {
				continue;
			}
			if (other[1] / other[0] < mine[1] / mine[0]) {
				return false;
			}
			compared = true;
		}
		return compared;
	}

	// { num, win } of a category, null for the duel or an unknown id.
	private float[] counts(int id) {
		switch ((CategoryType) id) {
		case CategoryType.ENTRETENIMIENTO:	return new float[] { numEntretenimiento, winEntretenimiento };
		case CategoryType.TECNOLOGIA:		return new float[] { numTecnologia, winTecnologia };
		case CategoryType.DEPORTES:			return new float[] { numDeportes, winDeportes };
		case CategoryType.MODA:				return new float[] { numModa, winModa };
		case CategoryType.JUGUETES:			return new float[] { numVehiculos, winVehiculos };
		case CategoryType.HOGAR:			return new float[] { numHogar, winHogar };
		}
		return null;
	}
}
