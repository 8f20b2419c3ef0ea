/*
 * Exercises UI and effect components on their own: a hero passive-skill table, Spine animation
 * players, a boost trail, a post-process fade, a trailing HP bar, an image dissolve, an event bus
 * and a web view. Most tests build bare GameObjects, add one component, then move the simulated
 * frame loop forward with PlayerLoop.Run or Tick and read the resulting state. The two nested
 * subclasses let a test set base-class fields directly. Private fields are reached through the
 * Field helper or reflection.
 */
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

public class UITests : GameTest
{
	/// <summary>
	/// Lets a test replace the base player's animationFlow with the given steps, in order. A new
	/// list is built, so later changes to the params array do not reach the player.
	/// </summary>
	class FlowPlayer : SpineAnimationPlayer
	{
		public void SetFlow(params SpineAnimationSet[] sets) { animationFlow = new List<SpineAnimationSet>(sets); }
	}

	/// <summary>
	/// One step of a flow: the clip name and whether that clip loops.
	/// </summary>
	static SpineAnimationSet Set(string name, bool loop) { return new SpineAnimationSet(name, loop); }

	/// <summary>
	/// Lets the test hand the table its cell prefab before the table is enabled.
	/// </summary>
	class SkillTable : HeroPassiveSkillTableView
	{
		public void UseCell(GameTableViewCell cell) { tableViewCell = cell; }
	}

	/// <summary>
	/// Reads the label of the cell shown at a row. If that cell has no "skillName" child, Find
	/// returns null and the GetComponent call throws.
	/// </summary>
	static string SkillNameAt(Tacticsoft.TableView table, int row)
	{
		return table.GetCellAtRow(row).transform.Find("skillName").GetComponent<TMPro.TextMeshProUGUI>().text;
	}

	[Fact]
	public void SkillTableShowsTheHerosMasterSkillsAndReusesItsRows()
	{
		GameSave.GeneralTutorial = -1;
		Load("BattleScene");
		PlayerLoop.Run(1f);
		// The prefab and the table object start inactive so the cell can be assigned first.
		// Enabling the table afterwards builds its rows on the next Tick.
		var prefab = new GameObject("SkillCell");
		prefab.SetActive(false);
		var cellPrefab = prefab.AddComponent<PassiveSkillDetailCell>();
		var go = new GameObject("skills");
		go.SetActive(false);
		var skills = go.AddComponent<SkillTable>();
		skills.UseCell(cellPrefab);
		// SelectedHeroId is static, so it is set before the table is enabled and stays set until
		// the test changes it.
		HeroPassiveSkillTableView.SelectedHeroId = 1;
		go.SetActive(true);
		PlayerLoop.Tick();
		var table = skills.TableViewScript;
		var rows = table.GetAllCell();
		// Eight rows are expected for hero 1; the checks below read its skill names at indices 0
		// and 7.
		Assert.Equal(8, rows.Count);
		var hero = DataCenter.Instance.HeroDic[1];
		Assert.Equal(Evmevan.Language.Get(hero.Data.SkillName[0], "Master"), SkillNameAt(table, 0));
		Assert.Equal(Evmevan.Language.Get(hero.Data.SkillName[7], "Master"), SkillNameAt(table, 7));

		// Another hero: the same eight cells come back from the pool with that hero's skills.
		HeroPassiveSkillTableView.SelectedHeroId = 2;
		skills.Reload();
		// Ordering both sets by instance ID makes the comparison ignore row order. This proves the
		// same eight cell objects were reused rather than new ones created.
		Assert.Equal(rows.OrderBy(c => c.GetInstanceID()), table.GetAllCell().OrderBy(c => c.GetInstanceID()));
		Assert.Equal(Evmevan.Language.Get(DataCenter.Instance.HeroDic[2].Data.SkillName[0], "Master"), SkillNameAt(table, 0));
		// The reload also scrolls the table back to the top.
		Assert.Equal(0, table.scrollY);

		// Hero 21 has no row 7, so that row's cell is blanked; the active skills bring every cell's children back.
		HeroPassiveSkillTableView.SelectedHeroId = 21;
		skills.Reload();
		Assert.False(table.GetCellAtRow(7).transform.Find("skillName").gameObject.activeSelf);
		HeroPassiveSkillTableView.SelectedHeroId = 0;
		skills.Reload();
		Assert.All(table.GetAllCell(), c => Assert.True(c.transform.Find("skillName").gameObject.activeSelf));
	}

	[Fact]
	public void SpineFlowMovesOnAsEachClipCompletes()
	{
		var go = new GameObject("fairy");
		go.AddComponent<SkeletonGraphic>();
		var player = go.AddComponent<FlowPlayer>();
		player.SetFlow(Set("appear", false), Set("fly", true));
		player.Play();
		// The state is fetched once and reused; each check reads the clip currently on track 0.
		var state = player.AnimationController.AnimationState;
		Assert.Equal("appear", state.GetCurrent(0).Animation.Name);
		// Waiting one placeholder clip length plus 0.1 s lets the non-looping "appear" clip
		// complete, so the flow moves on.
		PlayerLoop.Run(Spine.SkeletonData.PlaceholderDuration + 0.1f);
		Assert.Equal("fly", state.GetCurrent(0).Animation.Name);
		// The looping clip completes each pass, but the flow has no further step: it keeps flying.
		PlayerLoop.Run(3 * Spine.SkeletonData.PlaceholderDuration);
		Assert.Equal("fly", state.GetCurrent(0).Animation.Name);
	}

	[Fact]
	public void ACopiedFlowPlaysOnItsOwnSkeleton()
	{
		var go = new GameObject("fairy");
		go.AddComponent<SkeletonGraphic>();
		var player = go.AddComponent<FlowPlayer>();
		player.SetFlow(Set("appear", false), Set("fly", true));
		player.Play();
		PlayerLoop.Run(Spine.SkeletonData.PlaceholderDuration / 2);
		// The copy starts its flow on enable and is half a clip behind.
		var copy = Object.Instantiate(player);
		Assert.Equal("appear", copy.AnimationController.AnimationState.GetCurrent(0).Animation.Name);
		// At this point the original is 0.5 + 0.6 = 1.1 clip lengths in, past "appear". The copy
		// is only 0.6 in, so it is still on "appear".
		PlayerLoop.Run(Spine.SkeletonData.PlaceholderDuration * 0.6f);
		Assert.NotSame(player.AnimationController.AnimationState, copy.AnimationController.AnimationState);
		Assert.Equal("fly", player.AnimationController.AnimationState.GetCurrent(0).Animation.Name);
		Assert.Equal("appear", copy.AnimationController.AnimationState.GetCurrent(0).Animation.Name);
		PlayerLoop.Run(Spine.SkeletonData.PlaceholderDuration / 2);
		Assert.Equal("fly", copy.AnimationController.AnimationState.GetCurrent(0).Animation.Name);
	}

	[Fact]
	public void SpinePlayerWaitsEachClipsLengthBeforeTheNext()
	{
		var go = new GameObject("smoke");
		// The object starts inactive, so both clips are queued before the player's enable logic
		// runs.
		go.SetActive(false);
		go.AddComponent<SkeletonAnimation>();
		var player = go.AddComponent<SpinePlayer>();
		player.AddAnimation("puff");
		player.AddAnimation("fade");
		go.SetActive(true);
		var state = go.GetComponent<SkeletonAnimation>().state;
		PlayerLoop.Run(0.5f);
		Assert.Equal("puff", state.GetCurrent(0).Animation.Name);
		PlayerLoop.Run(Spine.SkeletonData.PlaceholderDuration);
		Assert.Equal("fade", state.GetCurrent(0).Animation.Name);
		// GetAnimation returns the queued clip names in the order they were added.
		Assert.Equal(new[] { "puff", "fade" }, player.GetAnimation());
	}

	[Fact]
	public void BoostLightingTweensTheTrailToItsLevel()
	{
		var go = new GameObject("boost");
		go.SetActive(false);
		var boost = go.AddComponent<BoostLighting>();
		// The trail is searched with includeInactive true because the object is still inactive.
		// The length of 3 set next is cleared to 0 when the object is enabled.
		var trail = go.GetComponentInChildren<ParticleSystemRenderer>(true);
		trail.lengthScale = 3;
		go.SetActive(true);
		Assert.Equal(0, trail.lengthScale);
		boost.SetLevel(BoostLighting.LightingLevel.Three);
		PlayerLoop.Run(0.25f);
		// After 0.25 s the trail is between its start and its target. By 0.55 s it has reached 3,
		// so the tween takes less than 0.55 s.
		Assert.InRange(trail.lengthScale, 0.5f, 2.9f);
		PlayerLoop.Run(0.3f);
		Assert.Equal(3, trail.lengthScale, 3);
		// Going down from level three to level one is tweened as well, and 0.6 s is enough time
		// for it.
		boost.SetLevel(BoostLighting.LightingLevel.One);
		PlayerLoop.Run(0.6f);
		Assert.Equal(1, trail.lengthScale, 3);
	}

	[Fact]
	public void LimboFadesToBlackAndWhiteAndBack()
	{
		var limbo = new GameObject("limbo").AddComponent<LimboController>();
		var volume = limbo.GetComponentInChildren<PostProcessVolume>(true);
		// The volume starts disabled; only StartLimbo turns it on.
		Assert.False(volume.enabled);
		limbo.StartLimbo(LimboController.Type.BlackWhite);
		Assert.True(limbo.IsLimboStarted);
		var grading = volume.profile.GetSetting<ColorGrading>();
		PlayerLoop.Run(1f);
		Assert.InRange(grading.saturation.value, 0.6f, 0.9f);
		PlayerLoop.Run(1.2f);
		// After 2.2 s the fade has ended. Saturation now equals limbo.value, and the vignette
		// intensity equals aux_value.
		Assert.Equal(limbo.value, grading.saturation.value, 3);
		Assert.Equal(limbo.aux_value, volume.profile.GetSetting<Vignette>().intensity.value, 3);
		limbo.EndLimbo();
		PlayerLoop.Run(1.2f);
		// The last frame's value is taken before its time step, so it stops a frame short of 1.
		Assert.InRange(grading.saturation.value, 0.95f, 1f);
		Assert.False(volume.enabled);
		Assert.False(limbo.IsLimboStarted);
	}

	[Fact]
	public void TrailingHpBarDrainsAfterADropAndFollowsARiseThatLandsBelowIt()
	{
		var bar = new GameObject("hpBar").AddComponent<AnimatingBarHandler>();
		// monsterName is a private field of the BarHandler base class. It is set by reflection so
		// UpdateContent has a label to write the name into.
		typeof(BarHandler).GetField("monsterName", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.SetValue(bar, new GameObject("monsterName").AddComponent<CalviNor.TMProLocalize>());
		var trail = Field<UnityEngine.UI.Image>(bar, "delayHpBar");
		// The bar drops from 0.8 to 0.2. After 0.2 s the trail is near 0.6, still above the main
		// bar.
		bar.UpdateContent("txt_enemy_1", "80 HP", 0.8f);
		bar.UpdateContent("txt_enemy_1", "20 HP", 0.2f);
		PlayerLoop.Run(0.2f);
		Assert.InRange(trail.fillAmount, 0.55f, 0.65f);
		// Healed to 0.4 while the trail is still near 0.6: the trail goes to the main bar, not stays above it.
		bar.UpdateContent("txt_enemy_1", "40 HP", 0.4f);
		PlayerLoop.Run(1f);
		Assert.Equal(0.4f, trail.fillAmount, 3);
	}

	[Fact]
	public void ADissolvePlayedAgainMidFadeKeepsToItsOneFade()
	{
		var fade = new GameObject("frame").AddComponent<ImageDissolve>();
		var image = Field<UnityEngine.UI.Image>(fade, "imageRenderer");
		fade.Set(new Color32(255, 255, 255, 255), new Color32(0, 0, 0, 0));
		PlayerLoop.Tick();
		// Faded back, as the share frame closes: from clear to white.
		fade.SwapColor();
		// done counts completed fades. The second Play, issued mid-fade, must not lead to a second
		// callback.
		int done = 0;
		fade.callback = () => done++;
		fade.Play();
		PlayerLoop.Run(0.1f);
		fade.Play();
		PlayerLoop.Run(1f);
		Assert.Equal(new Color32(255, 255, 255, 255), (Color32)image.color);
		Assert.Equal(1, done);
		// A Play after the fade has finished runs the other way and ends on the fully transparent
		// color.
		fade.Play();
		PlayerLoop.Run(1f);
		Assert.Equal(new Color32(0, 0, 0, 0), (Color32)image.color);
	}

	[Fact]
	public void EventBusCallsEachListenerUntilItStops()
	{
		var got = new List<string>();
		// Listeners run in the order they subscribed: a then b for the first trigger.
		UnityEngine.Events.UnityAction<object> a = m => got.Add("a:" + m), b = m => got.Add("b:" + m);
		EventManager.StartListening("gold", a);
		EventManager.StartListening("gold", b);
		EventManager.TriggerEvent("gold", 5);
		EventManager.StopListening("gold", a);
		EventManager.TriggerEvent("gold", 6);
		// An event with no listeners must neither add an entry nor throw.
		EventManager.TriggerEvent("nobody");
		Assert.Equal(new[] { "a:5", "b:5", "b:6" }, got);
	}

	[Fact]
	public void WebViewReportsThatNoPageCanBeShown()
	{
		var view = new GameObject("web").AddComponent<UIWebView>();
		var errors = new List<string>();
		var external = new List<string>();
		view.CallOnErrorEvent += errors.Add;
		view.CallExternalEvent += external.Add;
		// The space in the reported URL is percent-encoded. The "external" host goes to
		// CallExternalEvent and not to the error list.
		view.LoadUrlAsync("https://example.invalid/a b");
		view.LoadUrlAsync("https://external/offer");
		// A single Tick delivers both callbacks.
		PlayerLoop.Tick();
		Assert.Single(errors);
		Assert.Contains("https://example.invalid/a%20b", errors[0]);
		Assert.Equal(new[] { "https://external/offer" }, external);
	}
}
