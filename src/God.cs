using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's root. Every part reaches the others through its static members, so its Awake runs
/// before any other part's: it links the scene parts (the public fields below, filled in the scene),
/// puts Connection on its own object, and makes the game's services and the saved profile.
/// </summary>
public class God : MonoBehaviour
{
	// Scene parts, linked in the scene and copied to the statics on Awake. The services come
	// before the screens, so they wake and start first (Header reads God.logros on Awake, Home
	// plays sounds on Start).
	public SoundManager soundManager;
	public Logros logrosController;
	public LifesController lifesController;
	public ChatController chatController;
	public ServerNotifications serverNotificationsController;
	public FacebookPJusto facebookController;
	public InAppsPrecio inAppsController;
	public TutorialManager tutorialManager;
	public NewRulet newRuletController;
	public Popups popupsController;
	public UIController uiController;

	public static UIController ui;
	public static Popups popups;
	public static SoundManager sound;
	public static Logros logros;
	public static ChatController chats;
	public static LifesController lifes;
	public static FacebookPJusto facebookPJusto;
	public static InAppsPrecio inapps;
	public static NewRulet newRulet;
	public static ServerNotifications serverNotifications;
	public static TutorialManager tutorial;
	public static Connection connection;

	public static CDatosApp app;
	public static GameConfig config;
	public static CashController cash;
	public static StatsController stats;
	public static GameStates gameStates;
	public static PowerUps powerups;
	public static ImageCache images;

	/// <summary>
	/// The stores offered, keyed by language (= store id), and the one in use.
	/// </summary>
	public static Dictionary<string, StoresJuego> storesJuego;
	public static StoresJuego storeActual;

	public static List<DesiredProduct> desiredProducts;

	/// <summary>
	/// Best single-player result, saved under "max-singleplayer-results".
	/// </summary>
	public static int recordSinglePlayer;

	/// <summary>
	/// The player's profile: the one saved on this device, or a new one (Id 0) before the first
	/// session.
	/// </summary>
	public static ProfileData Perfil;

	private const string PERFIL_KEY = "perfil";
	private const string DESIRED_KEY = "desiredProducts";

	/// <summary>
	/// Order matters: images before the profile (its default avatar), connection before the
	/// profile (its photo loads), config before cash, gameStates before stats and the rest.
	/// </summary>
	void Awake()
	{
		ui = uiController;
		popups = popupsController;
		sound = soundManager;
		logros = logrosController;
		chats = chatController;
		lifes = lifesController;
		facebookPJusto = facebookController;
		inapps = inAppsController;
		newRulet = newRuletController;
		serverNotifications = serverNotificationsController;
		tutorial = tutorialManager;
		connection = gameObject.GetComponent<Connection>();

		gameStates = new GameStates();
		images = new ImageCache();
		storesJuego = StoresJuego.LoadAll();

		Perfil = gameStates.LoadState<ProfileData>(PERFIL_KEY);
		if (Perfil == null) {
			Perfil = new ProfileData();
		}

		// The device's language picks the store until the profile names one.
		storeActual = storesJuego.ContainsKey(LocaleManager.currentLanguage) ? storesJuego[LocaleManager.currentLanguage] : storesJuego["en"];
		storeActual = getStore(Perfil.Store);

		config = new GameConfig();
		cash = new CashController();
		stats = new StatsController();
		powerups = gameStates.LoadState<PowerUps>("powerups");
		if (powerups == null) {
			powerups = new PowerUps();
		}
		app = new CDatosApp();

		desiredProducts = gameStates.LoadState<List<DesiredProduct>>(DESIRED_KEY);
		if (desiredProducts == null) {
			desiredProducts = new List<DesiredProduct>();
		}
		recordSinglePlayer = gameStates.LoadState<int>("max-singleplayer-results");
	}

	/// <summary>
	/// A login or startSession reply (its fields named as ProfileData's properties: id, name,
	/// image, store, cookie, level, ...) becomes the profile and is saved. A reply without a
	/// profile leaves a new one with Id 0.
	/// </summary>
	public static void SetPerfil(string json)
	{
		Perfil = gameStates.LoadStateFromJson<ProfileData>(json);
		if (Perfil == null) {
			Perfil = new ProfileData();
		}
		storeActual = getStore(Perfil.Store);
		SaveLocalPerfil();
	}

	public static void SaveLocalPerfil()
	{
		gameStates.SaveState(PERFIL_KEY, Perfil);
	}

	/// <summary>
	/// The store with that id, else the one in use.
	/// </summary>
	public static StoresJuego getStore(string id)
	{
		if (id != null && storesJuego.ContainsKey(id)) {
			return storesJuego[id];
		}
		return storeActual;
	}

	public static bool HasDesiredProduct(DesiredProduct product)
	{
		return desiredProducts.Exists(p => p.id == product.id);
	}

	public static void AnadirProductoADeseados(DesiredProduct product)
	{
		if (!HasDesiredProduct(product)) {
			desiredProducts.Add(product);
			gameStates.SaveState(DESIRED_KEY, desiredProducts);
		}
	}

	public static void RemoveProductoADeseados(DesiredProduct product)
	{
		desiredProducts.RemoveAll(p => p.id == product.id);
		gameStates.SaveState(DESIRED_KEY, desiredProducts);
	}
}
