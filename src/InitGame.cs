/*
 * Drives the loading screen. Start preloads shared data, caps the fairy DPS multiplier, shows the
 * version string, sets the age policy and asks ParseController to start the game. Other code
 * reports progress through SetLoadingBar and finally calls EnterGame. For a new game outside debug
 * mode, EnterGame shows the comic; otherwise it runs StartGame, which plays the app-name
 * voice-over and then loads the battle or prestige scene. StartInitGameTimer arms a timeout that
 * only logs an analytics event if EnterGame has not run in time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Evmevan;

public class InitGame : SceneInstance<InitGame>
{

    [SerializeField] Text versionCode;
    [SerializeField] Image loadingBar;
    [SerializeField] TextMeshProUGUI loadingText;
    float percentage;

    /// <summary>
    /// Timeout in seconds used by OnInitTimeout.
    /// </summary>
    public static float INIT_TIMEOUT = 30;

    /// <summary>
    /// Set once by EnterGame; it blocks repeated entry and tells the timeout that loading finished.
    /// </summary>
    bool isEnteringGame;


    void Enable()
    {
        instance = this;
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        GameController.PreLoadForWholeGameUse();

        // Clamps any stored value above 10 down to 10.
        GameSave.FairyDPSMultiplier = Mathf.Min(GameSave.FairyDPSMultiplier, 10);

        string build = CurrentBundleVersion.buildNumber;
        versionCode.text = string.Format(Language.Get("txt_version"), Application.version, build);

        GameSave.IsValidBirthday = true;
        PluginWrapper.Instance.SetAgePolicyByCOPPA(true);


        ParseController.Instance.StartGame();
    }

    void Update()
    {
        // The bar only moves forward: it advances only when the target percentage exceeds the
        // current fill, so a lower value never shrinks it.
        if (loadingBar.fillAmount < percentage / 100f)
        {
            loadingBar.fillAmount = percentage / 100f;
            loadingText.text = percentage + "%";
        }
    }

    public void EnterGame()
    {
        // Later calls do nothing, so the comic or scene load starts only once.
        if (!isEnteringGame)
        {
            isEnteringGame = true;
            StopCoroutine("OnInitTimeout");
            if (InitGame.Instance != null) InitGame.Instance.SetLoadingBar(100);
            if (GameSave.IsNewGame && !ParseController.Instance.debugMode)
            {
                GameSave.IsFirstSession = true;
                // Starts the comic by method name after a 1.5 second delay.
                Invoke("StartComic", 1.5f);

                // +++ analytics - FirstSession : Comic : Started
                GameAnalyticsManager.Instance.LogFirstSession("FirstSession:Comic:Started");

            }
            else
            {
                GameSave.IsFirstSession = false;
                StartGameImmediately();
            }
        }
    }

    public void StartGameImmediately()
    {
        StartCoroutine(StartGame());
    }

    void StartComic()
    {
        transform.Find("Bg").gameObject.SetActive(false);
        transform.Find("ParseObjectID").gameObject.SetActive(false);
        ComicController comicController = GetComponentInChildren<ComicController>(true);
        comicController.gameObject.SetActive(true);
        comicController.StartComic(true);
    }

    IEnumerator StartGame()
    {
        float voLength = 0;
        AudioClip clip = VoiceOverController.Instance.PlayVoiceOverByName("txt_app_name");
        if (clip) voLength = clip.length;
        // Waits for the length of the clip, or for 0 seconds when no clip is returned.
        yield return new WaitForSeconds(voLength);

        if (GameSave.IsNewGame)
        {
            // Cleared before the scene load, so the seeds and notification setting are set up only
            // once per save.
            GameSave.IsNewGame = false;
            // The int overload of Random.Range excludes the maximum, so seeds fall in [-9653451,
            // 9653450].
            GameSave.ArtifactRandomSeed = Random.Range(-9653451, 9653451);
            GameSave.WeaponRandomSeed = Random.Range(-9653451, 9653451);
            Debug.Log("Seed: " + GameSave.ArtifactRandomSeed);
            // Notifications default to on only when the age check reports a valid age.
            GameSave.NotificationOn = PluginWrapper.Instance.IsValidAge;
            AsyncOperation async = SceneManager.LoadSceneAsync("BattleScene");
            yield return async;
        }
        else if (GameSave.IsTimeTravelling)
        {
            AsyncOperation async = SceneManager.LoadSceneAsync("PrestigeScene");
            yield return async;
        }
        else
        {
            AsyncOperation async = SceneManager.LoadSceneAsync("BattleScene");
            yield return async;
        }
    }

    IEnumerator ShowDatePicker()
    {
        yield return new WaitForSeconds(1.5f);
        GameObject go = CalviNor.ReuseableObjectManager.Instantiate("Prefab/Popup/" + PopupPrefab.BirthdayPopup.ToString(), Vector3.zero, Quaternion.identity);
        go.transform.SetParent(transform, false);
        go.transform.localScale = Vector3.one;
        go.transform.SetAsLastSibling();
        BirthdayPopup popup = go.GetComponent<BirthdayPopup>();
        popup.Show();
    }

    public void SetLoadingBar(float value)
    {
        percentage = value;
    }

    public void IncrementLoadingBar(float value)
    {
        // Adds the raw value straight to fillAmount, unlike SetLoadingBar, which takes a 0 to 100
        // percentage.
        loadingBar.fillAmount += value;
        loadingText.text = value + "%";
    }

    public void StartInitGameTimer()
    {
        StartCoroutine(OnInitTimeout());
    }

    IEnumerator OnInitTimeout()
    {
        yield return new WaitForSeconds(InitGame.INIT_TIMEOUT);
        // Only logs the failure; it does not retry or change scene.
        if (!isEnteringGame)
        {
            Debug.Log("Fail to enter game.");
            // +++ analytics - DesignEvent - Loading:LoadFail
            GameAnalyticsManager.Instance.LogDesignEvent("Loading:LoadFail", -1f);
        }
    }

     
}
