/*
 * Plays a comic panel by panel. StartComic resets state and raises a start flag. While that flag
 * is set, Update activates the panel at index each frame and fades it in, and a single ShowComic
 * coroutine waits each panel's interval before moving index on. NextComic, on a tap or the right
 * arrow, shows the current panel at once and advances. SkipComic, reached from Escape or
 * StartGame, sets a skip flag that makes Update fade every panel out and fade the blocker in; half
 * a second later SkipComicIE either starts the game or hides the comic, depending on the flag
 * StartComic received.
 */
using CalviNor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ComicController : MonoBehaviour
{
    /// <summary>
    /// Seconds each panel takes to fade in from transparent in Update.
    /// </summary>
    [SerializeField]
    private float rate = 0.5f;
    [SerializeField]
    private List<ComicComponent> ImageList;
    [SerializeField]
    private Image blocker;
    [SerializeField]
    private GameObject skipButton;
    [SerializeField]
    private GameObject startButton;
    /// <summary>
    /// Panels already passed, either by ShowComic's timer or by NextComic. They are hidden when a
    /// page-break panel appears and faded out on skip.
    /// </summary>
    private List<ComicComponent> DisplayedImageList;
    /// <summary>
    /// Panel currently being revealed; once it reaches ImageList.Count, Update stops touching
    /// panels.
    /// </summary>
    private int index;
    private bool startComic;
    private bool skipComic;
    /// <summary>
    /// True when StartComic was called for a first play; decides whether SkipComicIE starts the
    /// game or only hides this object.
    /// </summary>
    private bool isStartGame;
    /// <summary>
    /// Handle of the running ShowComic, kept so it can be stopped and so Update starts no second
    /// one while it is set.
    /// </summary>
    private IEnumerator coroutine;

    private void Start()
    {
        // Keeps the device screen awake while the comic plays.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.RightArrow) || Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
            this.NextComic();
        if (Input.GetKeyDown(KeyCode.Escape))
            this.SkipComic();


        // Runs every frame from SkipComic until SkipComicIE clears the flag 0.5 s later, matching
        // the 0.5 s fade used here.
        if (this.skipComic)
        {
            this.startComic = false;
            using (List<ComicComponent>.Enumerator enumerator = this.DisplayedImageList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                    enumerator.Current.image.CrossFadeAlpha(0.0f, 0.5f, false);
            }
            using (List<ComicComponent>.Enumerator enumerator = this.ImageList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                    enumerator.Current.image.CrossFadeAlpha(0.0f, 0.5f, false);
            }
            this.blocker.CrossFadeAlpha(1f, 0.2f, false);
        }
        // Before StartComic, after a skip, or past the last panel, nothing below runs.
        if (!this.startComic || this.index >= this.ImageList.Count)
            return;
        this.ImageList[this.index].gameObject.SetActive(true);
        // Requested every frame, but the panel's alpha was set to 0 beforehand by StartComic or
        // ShowComic, so this reads as one fade from transparent over rate seconds.
        this.ImageList[this.index].image.CrossFadeAlpha(1f, this.rate, false);
        // A page-break panel hides every earlier panel that is still active, so the new page
        // starts on an empty screen.
        if (this.ImageList[this.index].isNextPage)
        {
            using (List<ComicComponent>.Enumerator enumerator = this.DisplayedImageList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ComicComponent current = enumerator.Current;
                    if (current.gameObject.activeSelf)
                        current.gameObject.SetActive(false);
                }
            }
        }
        // With 10 panels this fires once index reaches 8, so the start button replaces the skip
        // button while the last two panels are still showing.
        if (this.index == this.ImageList.Count - 2)
        {
            this.skipButton.SetActive(false);
            this.startButton.SetActive(true);
            this.startButton.GetComponent<Button>().interactable = true;
        }
        // Only one ShowComic coroutine runs at a time. The field is cleared once the last panel
        // has been passed, and when the comic starts again.
        if (this.coroutine != null)
            return;
        this.coroutine = this.ShowComic();
        this.StartCoroutine(this.coroutine);
    }

    /// <summary>
    /// Passing false marks a rewatch, which is logged and later only hides the comic instead of
    /// starting the game.
    /// </summary>
    public void StartComic(bool _isStartGame = true)
    {
        if (!_isStartGame)
            GameAnalyticsManager.Instance.LogDesignEvent("GameFlow:Comic:Rewatch", -1f);
        this.isStartGame = _isStartGame;
        this.Reset();
        this.index = 0;
        // The first panel is made transparent at once so Update's first fade starts from zero.
        this.ImageList[this.index].image.CrossFadeAlpha(0.0f, 0.0f, false);
        this.blocker.CrossFadeAlpha(0.0f, 0.0f, false);
        this.startButton.GetComponent<Image>().CrossFadeAlpha(1f, 0.0f, false);
        this.skipButton.GetComponent<Image>().CrossFadeAlpha(1f, 0.0f, false);
        this.startComic = true;
    }

    /// <summary>
    /// Entry point for every skip, including StartGame; the analytics event is sent only for a new
    /// game.
    /// </summary>
    public void SkipComic()
    {
        // The skip button is disabled at once so repeated presses, or Escape, cannot queue a
        // second SkipComicIE.
        if (!this.skipButton.GetComponent<Button>().interactable)
            return;
        this.skipButton.GetComponent<Button>().interactable = false;
        if (GameSave.IsNewGame)
            GameAnalyticsManager.Instance.LogDesignEvent("GameFlow:Comic:Skip", -1f);
        this.skipComic = true;
        this.StartCoroutine(this.SkipComicIE());
    }

    private IEnumerator SkipComicIE()
    {
        // The wait equals the fade-out time Update uses while skipComic is set.
        yield return new WaitForSeconds(0.5f);
        this.skipComic = false;
        if (this.isStartGame)
            SceneInstance<InitGame>.Instance.StartGameImmediately();
        else
            this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Disables the start button and then takes the skip path; SkipComic checks the skip button's
    /// Button.interactable rather than whether its GameObject is active, so the hidden skip button
    /// does not block this.
    /// </summary>
    public void StartGame()
    {
        this.startButton.GetComponent<Button>().interactable = false;
        this.SkipComic();
    }

    /// <summary>
    /// Sequencing coroutine: each pass waits the current panel's interval, then records that panel
    /// as displayed and moves index on.
    /// </summary>
    private IEnumerator ShowComic()
    {
        while (this.index < this.ImageList.Count)
        {
            yield return new WaitForSeconds(this.ImageList[this.index].interval);
            // Index is checked again after the wait because NextComic may have advanced it
            // meanwhile.
            if (this.index < this.ImageList.Count)
            {
                this.DisplayedImageList.Add(this.ImageList[this.index]);
                ++this.index;
                // The next panel is zeroed at once so Update's fade-in for it starts from
                // transparent.
                if (this.index < this.ImageList.Count)
                    this.ImageList[this.index].image.CrossFadeAlpha(0.0f, 0.0f, false);
            }
        }
        if (this.index >= this.ImageList.Count)
        {
            // Stops itself and clears the field so a later Update or StartComic can start a fresh
            // ShowComic.
            this.StopCoroutine(this.coroutine);
            this.coroutine = null;
        }
    }

    /// <summary>
    /// Manual advance: shows the current panel fully at once, with no fade and no interval wait;
    /// does nothing after the last panel.
    /// </summary>
    private void NextComic()
    {
        if (this.index >= this.ImageList.Count)
            return;
        this.ImageList[this.index].gameObject.SetActive(true);
        this.ImageList[this.index].image.CrossFadeAlpha(1f, 0.0f, false);
        ComicComponent comicComponent = this.ImageList[this.index];
        this.DisplayedImageList.Add(comicComponent);
        ++this.index;
    }

    private void Reset()
    {
        this.index = 0;
        this.startComic = false;
        this.skipComic = false;
        // A skip that hid the comic mid-way stopped ShowComic without clearing the field.
        if (this.coroutine != null)
            this.StopCoroutine(this.coroutine);
        this.coroutine = null;
        // Every panel starts inactive; Update reactivates each one as index reaches it.
        using (List<ComicComponent>.Enumerator enumerator = this.ImageList.GetEnumerator())
        {
            while (enumerator.MoveNext())
                enumerator.Current.gameObject.SetActive(false);
        }
        // The list is created on the first Reset and reused on later ones.
        if (this.DisplayedImageList == null)
            this.DisplayedImageList = new List<ComicComponent>();
        else
            this.DisplayedImageList.Clear();
        // The skip button is shown and usable again, since a previous skip left it
        // non-interactable.
        this.skipButton.SetActive(true);
        this.skipButton.GetComponent<Button>().interactable = true;
        this.startButton.SetActive(false);
    }
}
