/*
 * Central scene controller, reachable through the static Instance. Awake sets debug mode, the
 * screen sizes and the rewarded-video handlers. Start loads settings, enters the Action state and
 * shows the tutorial on first launch. Each frame, Update checks upgrades and opens the end screen
 * when the collected count first reaches 190. It also shows fuel and swaps to the fuel screen at
 * zero, drives the shared sine values used by pickups, eases volume and time scale, and loads all
 * ads when the network comes up. SetState changes the game state, pauses or resumes time, and
 * broadcasts OnGameStateChanged to the scene's GameObjects.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class Game : MonoBehaviour {

    public const string ADMOB_INTERSTITIAL = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
    public const string ADMOB_BANNER = "ca-app-pub-XXXXXXXXXXXXXXXX/YYYYYYYYYY";
    public const string ADMOB_VIDEO = "ca-app-pub-XXXXXXXXXXXXXXXX/ZZZZZZZZZZ";
    public const string ANALYTICS_ID = "UA-XXXXXXXX-X";
    public const string IAS_URL = "http://ias.evlerel.example/ad/39.json";
    public const string IAS_PRECLOSE_URL = "http://ias.evlerel.example/ad/39.json";
    public const string BUNDLE_ID = "com.EvleRel.policevssupercar5";

    /// <summary>
    /// These ad objects are static and stay null until one of the Load methods creates them.
    /// </summary>
    public static InterstitialAd interstitial;
    public static BannerView banner;
    public static RewardBasedVideoAd videoAd;
    public static BannerView fuelBanner;

    /// <summary>
    /// Fuel value used in place of 3 when debug mode is on.
    /// </summary>
    public float debugFuel = 0.2f;

    public Transform respawn;
    public GameObject optionsScreen;
    public bool turnOnDebugMode;
    public bool isCommercial;
    /// <summary>
    /// These settings are written by SaveGame and restored by LoadGame.
    /// </summary>
    public static bool useTilt = false, soundEnabled = true, musicEnabled = true;
    public static int tiltSensitivity = 5;
    public CanvasGroup bustedScreen;
    public GameObject barrier;
    public Upgrade[] upgrades;
    public GameObject[] carObjects;
    public CanvasGroup unlockWarning;

    public GameObject controls;
    public GameObject fuelScreen;
    public Image fuelBar;
    /// <summary>
    /// Fuel runs from 0 to 3. Update shows it as a fraction and opens the fuel screen when it is 0.
    /// </summary>
    public static float fuel = 3;
    public GameObject tutorialobj;
    public GameObject endScreen;
    private static bool _debugMode = false;
    public static bool connectivity = false;
    public static Camera mainCamera;

    /// <summary>
    /// Holds the previous frame's connectivity, so Update reacts only when it changes.
    /// </summary>
    bool lastConnectivity = false;

    public static bool debugMode {
        get {
            return _debugMode;
        }
    }

    /// <summary>
    /// Changed only through SetState, which also records previousState.
    /// </summary>
    static GameState _state = GameState.Loading;
    public static GameState previousState = GameState.Loading;

    public static GameState state {
        get {
            return _state;
        }
    }

    /// <summary>
    /// Collected count from the previous Update, used to detect the frame on which it first reaches
    /// 190.
    /// </summary>
    int lastCollected;

    GameObject currentBarrier;

    /// <summary>
    /// Recomputed each Update: sin = sin(3 × time), in the range -1 to 1, and sinPercent rescales
    /// it to 0 to 1. For example, sin -1 gives 0 and sin 0 gives 0.5.
    /// </summary>
    public static float sin, sinPercent;

    public static Game Instance;
    /// <summary>
    /// Screen size is captured in Awake, so SetFullRes and SetHalfRes both work from the launch
    /// resolution.
    /// </summary>
    public static int resX, resY, halfResX, halfResY;
    /// <summary>
    /// When set, Update keeps fuel filled at 3.
    /// </summary>
    public static bool noAds = false;

    void Awake() {
        Instance = this;
        // Debug mode wipes all saved preferences, including collected pickups and the first-run
        // flag.
        if(turnOnDebugMode)
            PlayerPrefs.DeleteAll();
        _debugMode = turnOnDebugMode;

        resX = Screen.width;
        resY = Screen.height;
        halfResX = resX / 2;
        halfResY = resY / 2;

        mainCamera = Camera.main;

        // The rewarded video is a shared singleton. After a reward or a close, its handlers
        // request the next video.
        videoAd = RewardBasedVideoAd.Instance;
        videoAd.OnAdRewarded += Reward;
        videoAd.OnAdClosed += OnAdClosed;

    }

    void LoadInterstitial() {
        AdRequest request;
        // In debug mode, requests ask for test ads for the simulator and this device.
        if(debugMode) {
            request = new AdRequest.Builder().AddTestDevice("SIMULATOR").AddTestDevice(SystemInfo.deviceUniqueIdentifier).Build();
        } else {
            request = new AdRequest.Builder().Build();
        }
        // A destroyed interstitial can't load again, so a new one replaces any existing one.
        if(interstitial != null) {
            interstitial.Destroy();
        }
        interstitial = new InterstitialAd(ADMOB_INTERSTITIAL);

        interstitial.LoadAd(request);
    }
    /// <summary>
    /// Replaces any previous top banner with a new standard banner and requests an ad for it.
    /// </summary>
    void LoadBanner() {
        AdRequest request;
        if(debugMode) {
            request = new AdRequest.Builder().AddTestDevice("SIMULATOR").AddTestDevice(SystemInfo.deviceUniqueIdentifier).Build();
        } else {
            request = new AdRequest.Builder().Build();
        }

        if(banner != null)
            banner.Destroy();

        banner = new BannerView(ADMOB_BANNER, AdSize.Banner, AdPosition.Top);
        banner.LoadAd(request);
    }
    /// <summary>
    /// Loads a medium-rectangle banner at the top left and hides it straight away; ShowFuelBanner
    /// reveals it later.
    /// </summary>
    void LoadFuelBanner() {
        AdRequest request;
        if(debugMode) {
            request = new AdRequest.Builder().AddTestDevice("SIMULATOR").AddTestDevice(SystemInfo.deviceUniqueIdentifier).Build();
        } else {
            request = new AdRequest.Builder().Build();
        }

        if(fuelBanner != null)
            fuelBanner.Destroy();

        fuelBanner = new BannerView(ADMOB_BANNER, AdSize.MediumRectangle, AdPosition.TopLeft);
        fuelBanner.LoadAd(request);
        fuelBanner.Hide();
    }
    /// <summary>
    /// The video singleton is reused, so only a new request is made.
    /// </summary>
    void LoadVideo() {
        AdRequest request;
        if(debugMode) {
            request = new AdRequest.Builder().AddTestDevice("SIMULATOR").AddTestDevice(SystemInfo.deviceUniqueIdentifier).Build();
        } else {
            request = new AdRequest.Builder().Build();
        }

        videoAd.LoadAd(request, ADMOB_VIDEO);
    }

    /// <summary>
    /// In debug mode, the reward is granted directly without any ad. Otherwise, nothing happens if
    /// no video has loaded yet.
    /// </summary>
    public void PlayRewardedVideo() {
        if(debugMode) {
            Reward(null, null);
            return;
        }
        if(videoAd.IsLoaded()) {
            videoAd.Show();
        }
    }
    /// <summary>
    /// Grants one collectable unless all are already collected, then requests the next video. The
    /// ad event calls it with real arguments; debug mode calls it with nulls.
    /// </summary>
    void Reward(object sender, Reward args) {
        if(Collectable.GetCollected() < Collectable.GetTotal())
            Collectable.Collect(1);
        LoadVideo();
    }
    void OnAdClosed(object sender, System.EventArgs args) {
        LoadVideo();
    }
    void interstitialDismissingScreenEvent() {
    }

    void interstitialPresentingScreenEvent() {

    }


    /// <summary>
    /// Initialize runs before SetState, so settings are loaded first. The Init key records that the
    /// tutorial was shown, so it appears only on the first run or after debug mode clears
    /// preferences.
    /// </summary>
    void Start() {
        Initialize();
        SetState(GameState.Action);

        if(!PlayerPrefs.HasKey("Init")) {
            Instantiate(tutorialobj, Vector3.zero, Quaternion.identity);
            PlayerPrefs.SetInt("Init", 1);
        }

        fuelScreen.SetActive(false);
        controls.SetActive(true);

        if(debugMode) {
            fuel = debugFuel;
        }
    }

    /// <summary>
    /// Refills fuel, restores the controls and shows a ready interstitial. It then replaces the
    /// fuel banner, requests a new interstitial and shows the top banner again.
    /// </summary>
    public void Refuel() {
        if(debugMode) {
            fuel = debugFuel;
        } else {
            fuel = 3;
        }
        fuelScreen.SetActive(false);
        controls.SetActive(true);
        // The ads exist only once a network connection has been detected.
        if(interstitial != null && interstitial.IsLoaded()) {
            interstitial.Show();
        }
        if(fuelBanner != null)
            fuelBanner.Destroy();
        LoadInterstitial();
        LoadFuelBanner();
        if(banner != null)
            banner.Show();
    }

    void Initialize() {
        _debugMode = turnOnDebugMode;

        LoadGame();

        AudioListener.volume = soundEnabled ? 1 : 0;

        // Reachability through either mobile data or a local network counts as connected.
        connectivity = (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork);

        // When a connection exists at start, all ads load at once.
        if(connectivity) {
            OnNetworkConnect();
        }
        lastConnectivity = connectivity;

        lastCollected = Collectable.GetCollected();
    }

    void Update() {
        // Each upgrade's Check runs every frame.
        for(int i = 0; i < upgrades.Length; i++) {
            upgrades[i].Check();
        }

        var col = Collectable.GetCollected();
        // The end screen opens only on the frame the count moves from below 190 to 190 or more.
        // For example, going from 189 to 190 triggers it, but staying at 190 does not.
        if(lastCollected < 190 && col >= 190) {
            endScreen.SetActive(true);
        }
        lastCollected = col;

        if(noAds) {
            fuel = 3;
        }

        // The gauge shows fuel out of 3; empty fuel opens the fuel screen in place of the controls.
        fuelBar.fillAmount = fuel / 3;
        if(fuel == 0) {
            fuelScreen.SetActive(true);
            controls.SetActive(false);
        }

        sin = Mathf.Sin(Time.time * 3);
        sinPercent = (sin + 1) / 2;

        // Volume eases toward on or off at 4 per unscaled second, so it still changes while time
        // is paused.
        AudioListener.volume = Mathf.MoveTowards(AudioListener.volume, soundEnabled ? 1 : 0, Time.unscaledDeltaTime * 4);
        if(state == GameState.LevelEnd) {
            // At level end, time scale falls from 1 to 0 over about 2 real seconds.
            Time.timeScale = Mathf.MoveTowards(Time.timeScale, 0, Time.unscaledDeltaTime / 2);
        }

        connectivity = (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork);

        // Ads reload only when the connection comes up; losing it changes nothing.
        if(connectivity != lastConnectivity) {
            lastConnectivity = connectivity;
            if(connectivity) {
                OnNetworkConnect();
            }
        }
    }

    void OnNetworkConnect() {
        LoadInterstitial();
        LoadBanner();
        LoadFuelBanner();
        LoadVideo();
    }

    /// <summary>
    /// Ignores a request for the current state. Entering HighScore or Dialog from Action, or Pause
    /// from any state, freezes time. Returning to Action from HighScore, Pause or Dialog restores
    /// time scale to 1. Inputs.Reset clears steering on every change.
    /// </summary>
    public static void SetState(GameState newState) {
        if(newState == _state) {
            return;
        }

        previousState = state;

        Inputs.Reset();

        if(newState == GameState.HighScore && state == GameState.Action) {
            Time.timeScale = 0;
        } else
        if(newState == GameState.Dialog && state == GameState.Action) {
            Time.timeScale = 0;
        } else
        if(newState == GameState.Pause) {
            Time.timeScale = 0;
        }

        if(state == GameState.HighScore || state == GameState.Pause || state == GameState.Dialog) {
            if(newState == GameState.Action) {
                Time.timeScale = 1;
            }
        }

        _state = newState;

        // The new state is sent by SendMessage to every active GameObject, and objects without a
        // receiver are allowed.
        GameObject[] objects = FindObjectsOfType<GameObject>();

        foreach(GameObject go in objects) {
            go.SendMessage("OnGameStateChanged", state, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Stores booleans as 1 or 0, and also saves the collectables.
    /// </summary>
    public static void SaveGame() {
        PlayerPrefs.SetInt("EnableSound", soundEnabled ? 1 : 0);
        PlayerPrefs.SetInt("EnableMusic", musicEnabled ? 1 : 0);
        PlayerPrefs.SetInt("UseTilt", useTilt ? 1 : 0);
        PlayerPrefs.SetInt("TiltSensitivity", tiltSensitivity);

        Collectable.Save();
    }
    /// <summary>
    /// Keys that are missing leave the current values unchanged.
    /// </summary>
    public static void LoadGame() {
        if(PlayerPrefs.HasKey("EnableSound")) {
            soundEnabled = PlayerPrefs.GetInt("EnableSound") == 1 ? true : false;
        }
        if(PlayerPrefs.HasKey("EnableMusic")) {
            musicEnabled = PlayerPrefs.GetInt("EnableMusic") == 1 ? true : false;
        }
        if(PlayerPrefs.HasKey("UseTilt")) {
            useTilt = PlayerPrefs.GetInt("UseTilt") == 1 ? true : false;
        }
        if(PlayerPrefs.HasKey("TiltSensitivity")) {
            tiltSensitivity = PlayerPrefs.GetInt("TiltSensitivity");
        }
    }

    public void SetFullRes() {
        Screen.SetResolution(resX, resY, true);
    }

    public void SetHalfRes() {
        Screen.SetResolution(halfResX, halfResY, true);
    }

    public void Quit() {
        SaveGame();
        Application.Quit();
    }

    /// <summary>
    /// An unlocked car replaces the player. The current car is destroyed, and the chosen prefab
    /// spawns one unit higher at the same spot, facing the old heading. A locked car shows its
    /// required star count instead.
    /// </summary>
    public void ChangeCar(int index) {
        if(upgrades[index].unlocked) {
            Vector3 position = PlayerController.instance.transform.position;
            Quaternion rotation = Quaternion.LookRotation(PlayerController.instance.transform.forward, Vector3.up);
            Destroy(PlayerController.instance.gameObject);

            Instantiate(carObjects[index], position + Vector3.up, rotation);
        } else {
            StartCoroutine(ShowUnlockRequirement(upgrades[index].starsRequired.ToString()));
        }
    }

    /// <summary>
    /// Both banner toggles do nothing until their banner exists.
    /// </summary>
    public void ShowBanner(bool flag) {
        if(banner == null)
            return;
        if(flag)
            banner.Show();
        else
            banner.Hide();
    }

    public void ShowFuelBanner(bool flag) {
        if(fuelBanner == null)
            return;
        if(flag)
            fuelBanner.Show();
        else
            fuelBanner.Hide();
    }

    public void ResetPlayer() {
        PlayerController.instance.Respawn();
    }

    /// <summary>
    /// Shows the warning fully visible for 2 seconds, then fades it out over about 1 second.
    /// </summary>
    IEnumerator ShowUnlockRequirement(string text) {
        Text unlockText = unlockWarning.GetComponentInChildren<Text>();

        unlockText.text = text;

        unlockWarning.alpha = 1;

        yield return new WaitForSeconds(2);

        float alpha = 1;

        while(alpha > 0) {
            alpha = Mathf.MoveTowards(alpha, 0, Time.deltaTime);
            unlockWarning.alpha = alpha;
            yield return null;
        }

        unlockWarning.alpha = 0;
    }
}
