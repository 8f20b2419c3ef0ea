using System.Linq;
using CalviNor;
using FrameWork;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Status = BingoNumber.NumberBoardStatus;

/// <summary>
/// The bingo board, the audio wrapper and voice lines, and the tutorial pieces.
/// </summary>
public class ExtraTests : GameTest
{
    static Bingo FullBoard()
    {
        return new Bingo(5, 1, 25);
    }

    [Fact]
    public void BingoBoardHoldsDistinctNumbersInItsRange()
    {
        Bingo board = new Bingo(5, 1, 100);
        int[] all = board.Numbers.SelectMany(row => row).ToArray();
        Assert.Equal(25, all.Length);
        Assert.Equal(25, all.Distinct().Count());
        Assert.All(all, n => Assert.InRange(n, 1, 100));
        Assert.Throws<System.ArgumentException>(() => new Bingo(5, 1, 20));
    }

    [Fact]
    public void MarkingARowGivesABingoLine()
    {
        Bingo board = FullBoard();
        Assert.Equal(Status.Unmarked, board.Mark(26));
        int[] row = board.Numbers[2];
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(Status.Marked, board.Mark(row[i]));
        }
        Assert.Equal(0, board.LineCount);
        Assert.Equal(Status.Bingo, board.Mark(row[4]));
        Assert.Equal(1, board.LineCount);
        Assert.Equal(Status.Bingo, board.GetStatus(2, 0));
        Assert.Equal(Status.Unmarked, board.GetStatus(1, 0));
    }

    [Fact]
    public void ColumnsAndBothDiagonalsCountAsLines()
    {
        Bingo board = FullBoard();
        for (int i = 0; i < 5; i++)
        {
            board.Mark(board.Numbers[i][i]);
            board.Mark(board.Numbers[i][4 - i]);
        }
        Assert.Equal(2, board.LineCount);
        for (int i = 0; i < 5; i++)
        {
            board.Mark(board.Numbers[i][0]);
        }
        Assert.Equal(3, board.LineCount);
        Assert.Equal(Status.Bingo, board.GetStatus(3, 0));
        Assert.Equal(Status.Marked, board.Mark(board.Numbers[1][2]));
    }

    [Fact]
    public void BoardSurvivesAJsonRoundTrip()
    {
        Bingo board = new Bingo(5, 1, 100);
        board.Mark(board.Numbers[0][3]);
        Bingo copy = JsonConvert.DeserializeObject<Bingo>(board.ToString());
        Assert.Equal(board.Numbers, copy.Numbers);
        Assert.Equal(board.Marks, copy.Marks);
        Assert.Equal(100, copy.Max);
        Assert.Equal(Status.Marked, copy.GetStatus(0, 3));
        copy.PrintBoard();
    }

    [Fact]
    public void AudioSourceReportsFinishAfterItsClipLength()
    {
        AdvanceAudioSource source = new GameObject("Audio").AddComponent<AdvanceAudioSource>();
        int finished = 0;
        source.AudioSourceDidFinish += s => finished++;
        source.InitWithAudioClip(new AudioClip { length = 1.5f });
        source.Play();
        PlayerLoop.Run(1.2f);
        Assert.True(source.BaseAudioSource.isPlaying);
        Assert.Equal(0, finished);
        PlayerLoop.Run(0.5f);
        Assert.False(source.BaseAudioSource.isPlaying);
        Assert.Equal(1, finished);
        PlayerLoop.Run(2f);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void StoppedOrLoopingAudioNeverFinishes()
    {
        AdvanceAudioSource source = new GameObject("Audio").AddComponent<AdvanceAudioSource>();
        int finished = 0;
        source.AudioSourceDidFinish += s => finished++;
        source.InitWithAudioClip(new AudioClip { length = 0.5f });
        source.Play();
        source.Stop();
        source.BaseAudioSource.loop = true;
        PlayerLoop.Run(1f);
        source.Play();
        PlayerLoop.Run(2f);
        Assert.True(source.BaseAudioSource.isPlaying);
        Assert.Equal(0, finished);
    }

    [Fact]
    public void VoiceLinesPlayOnlyWhileVoicesAreOn()
    {
        VoiceOverController voice = VoiceOverController.Instance;
        Assert.NotNull(voice.PlayVoiceOverByName("txt_app_name"));
        voice.ToggleVO(false);
        Assert.False(VoiceOverController.IsOn);
        Assert.Null(voice.PlayVoiceOverByName("txt_app_name"));
        PlayerPrefs.Reload();
        Assert.False(VoiceOverController.IsOn);
        voice.ToggleVO(true);
        Assert.NotNull(voice.PlayVoiceOverByName("time travel 1"));
    }

    [Fact]
    public void GeneralSheetPointsTheArrowAndShowsItsText()
    {
        GameObject step = Object.Instantiate(Resources.Load<GameObject>("Tutorial/GeneralStep"));
        GeneralTutorialSheet sheet = step.GetComponent<GeneralTutorialSheet>();
        sheet.SetIndicator(new Vector3(10f, 20f), IndicatorDirection.Right, new Vector3(-5f, 0f), "txt_tutorial_text_2", true);
        Text text = step.transform.Find("text").GetComponent<Text>();
        Assert.Equal("Tap the enemy to attack!", text.text);
        Assert.True(step.transform.Find("textPanel").gameObject.activeSelf);
        RectTransform arrow = (RectTransform)step.transform.Find("indicator");
        Assert.Equal(new Vector3(5f, 20f), arrow.position);
        Assert.Equal(90f, arrow.localRotation.eulerAngles.z, 3);
        sheet.SetIndicator(Vector3.zero, IndicatorDirection.Down, Vector3.zero);
        Assert.Equal(string.Empty, text.text);
    }

    [Fact]
    public void TutorialStepsFollowTheButtonAndResumeAfterARestart()
    {
        Transform parent = null;
        foreach (string name in new[] { "MenuButtons", "ButtonBG", "bg1" })
        {
            GameObject level = new GameObject(name);
            level.transform.SetParent(parent);
            parent = level.transform;
        }
        GameObject button = new GameObject("MainHero");
        button.transform.SetParent(parent);
        button.AddComponent<Button>();
        TutorialManager manager = Singleton<TutorialManager>.Instance;
        bool finished = false;
        manager.OnTutorialFinished += () => finished = true;

        Assert.True(manager.Play("MainHero"));
        PlayerLoop.Tick();
        Assert.Equal(0, manager.CurrentStep);
        SimpleTutorialEntry entry = Object.FindObjectOfType<SimpleTutorialEntry>();
        Button clone = entry.GetComponentsInChildren<Button>().Single(b => b.gameObject != button);
        Assert.True(entry.GetComponent<HighlightWithArrow>().enabled);
        Assert.Equal("Spend gold to level up your hero.", entry.transform.Find("generalText").GetComponent<Text>().text);
        Assert.Equal(0, PlayerPrefs.GetInt("TUTORIAL_STEP_MainHero"));

        clone.onClick.Invoke();
        PlayerLoop.Tick();
        Assert.Equal(1, manager.CurrentStep);
        Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_STEP_MainHero"));
        Assert.False(finished);
        PlayerLoop.Run(1f);
        Assert.True(finished);
        Assert.True(TutorialManager.IsFinished("MainHero"));
        Assert.False(manager.Play("MainHero"));
    }
}
