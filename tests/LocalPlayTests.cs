/*
 * Plays local two-player matches and checks the board and HUD, aiming, firing, turn passing, wall
 * cutting, winning, the end screens and the saved options. The match tests begin with StartLocal
 * and fire with Shoot, which calls Fire and then waits five seconds, so each Shoot is one settled
 * turn for red and black in turn. Towers are found by numeric names, and walls by names taken from
 * turns.wallindex. Options and colours are read again after Relaunch, which saves PlayerPrefs and
 * builds a new Player.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LocalPlayTests : Game
{
	/// <summary>
	/// Gives "gone" for a missing wall so that one string comparison covers both removal and the
	/// tag that shows the wall's state.
	/// </summary>
	static string Wall(string name) { GameObject go = GameObject.Find(name); return go == null ? "gone" : go.tag; }

	/// <summary>
	/// Read from turns.wallindex just before black's opening shot; the next piece of that chain is
	/// this number minus one, as the cut test checks.
	/// </summary>
	string black_head;

	// Red 0 -> 3 north, black 1 -> 4 east (its chain starts at black_head), red 3 -> 5 north.
	void Opening()
	{
		StartLocal();
		Shoot(0, 0, 1, 6);
		black_head = turns.wallindex.ToString();
		Shoot(1, 1, 0, 4);
		Shoot(3, 0, 1, 5);
	}

	[Fact]
	public void StartingALocalMatchSetsTheBoardAndHud()
	{
		Color ambient = RenderSettings.ambientLight;
		Run("ToggleTutorial", "PlayLocal", "StartQuickLocal");
		// One frame lets the start place the towers and ground before they are read.
		player.Frames(1);
		Assert.Equal(new Vector3(0, 0, 84), GameObject.Find("0").transform.position);
		Assert.Equal("Black", GameObject.Find("1").tag);
		Assert.Equal("45 seconds left", Text(ui.timesentence));
		Assert.Equal("Player 2", Text(ui.black_name));
		Assert.Equal("It's Player 1's move.", Text(ui.turnsentence));
		Vector3 ground = turns.ground.transform.position;
		Assert.InRange(ground.x, -20, 20);
		Assert.InRange(ground.z, 80, 120);
		// The ambient light read before the start must differ afterwards, so starting a match sets
		// its own lighting.
		Assert.NotEqual(ambient, RenderSettings.ambientLight);
		Assert.False(ui.menu_active);
	}

	[Fact]
	public void TheTutorialPagesThroughThenStartsItsMatch()
	{
		// Without ToggleTutorial the tutorial opens first; pages 2 to 5 are labelled "n/5" in bold
		// markup, and a sixth NextTip closes it and starts the match.
		Run("PlayLocal", "StartQuickLocal");
		Assert.True(ui.intro_group.activeSelf);
		for (int page = 2; page <= 5; page++)
		{
			Run("NextTip");
			Assert.StartsWith("[b]" + page + "/5[/b]", Text(ui.intro_text));
		}
		Run("NextTip", "wait 0.1");
		Assert.False(ui.intro_group.activeSelf);
		Assert.True(PlayerPrefs.HasKey("SeenTutorial"));
		Assert.NotNull(GameObject.Find("0"));
		Run("ToggleTutorial");
		Relaunch();
		Assert.False(PlayerPrefs.HasKey("SeenTutorial"));
		Assert.True(PlayerPrefs.HasKey("SkipTutorial"));
	}

	[Fact]
	public void OnlyTheMovingPlayersTowerIsSelected()
	{
		StartLocal();
		// On red's move, aiming from black's tower 1 selects nothing, while red's tower 0 is
		// selected and the drag circle and marker move onto it.
		Aim("1", 0, 0);
		Assert.False(fire.tower_selected);
		Run("release");
		Aim("0", 0, 0);
		Assert.Equal("0", fire.tower.name);
		Assert.Equal(fire.tower.transform.position, fire.drag_circle.transform.position);
		Assert.Equal(fire.tower.transform.position, fire.tower_marker.transform.position);
	}

	[Fact]
	public void AimingFollowsTheDragLength()
	{
		StartLocal();
		Aim("0", 0, -200);
		float short_drag = fire.power;
		Run("drag 540 200");
		Assert.True(fire.power > short_drag && fire.power > 0.3f);
		// The label maps the power linearly and rounds up to a percent: power 1 gives 99.9999,
		// shown as 100, and about 0.3 gives near 0.
		Assert.Equal(Mathf.Ceil((1.42857f * fire.power - 0.428571f) * 100).ToString(), Text(ui.powernumber));
		Assert.Equal(fire.maxdistance * 2 * fire.power, fire.drag_circle.transform.localScale.x, 3);
		AudioSource tick = Camera.main.GetComponent<AudioSource>();
		Assert.True(tick.isPlaying && tick.clip == fire.dragsound);
		Vector3 lead = player.manager.GetComponent<CameraManager>().camproject;
		Assert.NotEqual(Vector3.zero, lead);
		// The camera sits at the first camera position offset by camproject, whose y feeds the
		// world z.
		Assert.Equal(ui.camPositions[0] + new Vector3(lead.x, 0, lead.y), Camera.main.transform.position);
	}

	[Fact]
	public void ABlockedPathShowsTheWarning()
	{
		StartLocal();
		// These two opening shots leave red's new tower 3 with its aim blocked, and a blocked aim
		// blanks the power label.
		Shoot(0, 0, 1, 7);
		Shoot(1, 0, -1, 6);
		Aim("3", 0, -200);
		Assert.True(fire.shot_blocked);
		Assert.True(ui.shot_blocked_warning.activeSelf);
		Assert.Equal("", Text(ui.powernumber));
	}

	[Fact]
	public void ReleasingFiresATowerThatLaysWallsAndHardens()
	{
		StartLocal();
		Aim("0", 0, -60);
		// A 60-pixel drag fires nothing, since no tower 3 exists a second later; the 300-pixel
		// drag fires a RedFlying tower whose wall pieces start untagged and, about five seconds
		// on, both harden into Red and RedWallStatic.
		Run("release", "wait 1");
		Assert.Null(GameObject.Find("3"));
		Aim("0", 0, -300);
		Run("release", "wait 0.8");
		GameObject tower = GameObject.Find("3");
		Assert.Equal("RedFlying", tower.tag);
		Assert.Equal("Untagged", Wall("16000"));
		Assert.NotNull(GameObject.Find("15999"));
		Run("wait 1.5");
		Assert.True(tower.transform.position.z > 86);
		Run("wait 3");
		Assert.Equal("Red", tower.tag);
		Assert.Equal("RedWallStatic", Wall("16000"));
	}

	[Fact]
	public void TheTurnPassesOnceTheShotSettlesOrTheTimeRunsOut()
	{
		StartLocal();
		Shoot(0, 0, 1, 6);
		Assert.Equal(1, turns.current_player);
		Assert.Equal("Black", turns.current_tag);
		Assert.Same(turns.black_tower_prefab, turns.tower_prefab);
		Assert.Equal("It's Player 2's move.", Text(ui.turnsentence));
		// Waiting 46 seconds outlasts the 45-second turn clock shown at the start, so the turn
		// goes back to red with no shot.
		player.Wait(46);
		Assert.Equal(0, turns.current_player);
	}

	[Fact]
	public void ANewWallCutsAnOlderEnemyChainLeavingAStub()
	{
		Opening();
		// Black's tower 1 fires west, then red's tower 5 fires north-east at power 5 across
		// black's older chain. The head piece stays as BlackStub, the next piece is removed and
		// black's tower 4 goes with it, with no winner yet.
		Shoot(1, -1, 0, 4);
		Shoot(5, 0.6f, 0.8f, 5);
		Assert.Equal("BlackStub", Wall(black_head));
		Assert.Equal("gone", Wall((int.Parse(black_head) - 1).ToString()));
		Assert.Null(GameObject.Find("4"));
		Assert.Equal(-1, turns.winner);
	}

	[Fact]
	public void ANewWallTouchingAFreshEnemyWallDiesItself()
	{
		Opening();
		// Black's tower 4 fires south and red's tower 5 fires east into that fresh wall: red's
		// head piece becomes RedStub, red's would-be tower 7 never appears and black's tower 6
		// stands.
		Shoot(4, 0, -1, 4);
		string head = turns.wallindex.ToString();
		Shoot(5, 1, 0, 6);
		Assert.Equal("RedStub", Wall(head));
		Assert.Null(GameObject.Find("7"));
		Assert.NotNull(GameObject.Find("6"));
	}

	[Fact]
	public void AHeadPieceLeftAsAStubOnAFreshEnemyWallLetsTheTurnPass()
	{
		Opening();
		Shoot(4, -4, -2, 4.47f);
		string head = turns.wallindex.ToString();
		Shoot(5, 0.6f, 0.8f, 3);
		Assert.Equal("RedStub", Wall(head));
		// Even with red's head left as a stub, the turn passes to black, and the Distinct count
		// proves kill_array holds no element twice.
		Assert.Equal(1, turns.current_player);
		Assert.Equal(turns.kill_array.length, turns.kill_array.Cast<object>().Distinct().Count());
	}

	[Fact]
	public void AFlyingTowerHittingAnEnemyTowerBeforeItsFirstPieceDies()
	{
		StartLocal();
		Shoot(0, 0, 1, 6);
		Shoot(1, 0, -1, 6);
		Shoot(3, 1, 0, 2);
		// Black lands 1.7 north of red's tower 5, which then fires at it.
		Shoot(4, 2, -0.3f, 2.02237f);
		// Fire is called without Shoot's five-second wait so that tower 7 can be read half a
		// second in: it is already dead and the turn has passed to black.
		fire.Fire(5, new Vector3(0, 0, 1), 3);
		player.Wait(0.5f);
		Assert.False(GameObject.Find("7").GetComponent<Tower>().alive);
		Assert.Equal(1, turns.current_player);
	}

	[Fact]
	public void AFlyingTowerLandingOnAnEnemyWallDiesWithItsChain()
	{
		Opening();
		Shoot(1, -1, 0, 4);
		// Unlike the power-5 cut, this direction and power land red's flying tower on black's new
		// wall, so no tower 7 remains.
		Shoot(5, 0.617f, 0.787f, 3.81f);
		Assert.Null(GameObject.Find("7"));
	}

	// Signed in, so that the achievements are recorded.
	void Win()
	{
		Run("PlayOnline", "wait 0.5");
		Opening();
		// Black's tower 4 fires east and red's tower 5 cuts across, which leaves red the winner,
		// as the next test checks.
		Shoot(4, 1, 0, 4);
		Shoot(5, 0.6f, 0.8f, 5);
	}

	[Fact]
	public void CuttingTheLastTetherWinsTheMatch()
	{
		Win();
		Assert.Equal(0, turns.winner);
		Assert.Equal("Red player wins!", Text(ui.winnerlabel));
		Assert.True(ui.message_game_over.activeSelf);
		// The prefs file is fresh, so one finished match makes PlayedRounds exactly 1.
		Assert.Equal(1, PlayerPrefs.GetInt("PlayedRounds"));
		Assert.Contains("achievement YOUR_ACHIEVEMENT_HEAD_TO_HEAD_ID 100%", Host.records);
	}

	[Fact]
	public void DismissingTheEndScreenResetsAndShowsAnAd()
	{
		Win();
		Run("DismissEndScreen", "wait 0.1");
		// A Transform enumerates its children, so this checks that the reset left nothing under
		// the dynamics container.
		Assert.Empty(turns.dynamics_container.transform);
		Assert.True(ui.menu_active && ui.menu_ui.activeSelf);
		Assert.Contains("video ad played", Host.records);
		Assert.True(ui.musicplayer.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void TheSeventhRoundAsksForARatingAndOtherwiseAnInterstitialShows()
	{
		// Six saved rounds make this win the seventh, which brings up the rating prompt; the video
		// ad is marked not ready.
		PlayerPrefs.SetInt("PlayedRounds", 6);
		UnityEngine.Advertisements.Advertisement.video_ready = false;
		Win();
		Run("DismissEndScreen", "wait 0.5");
		Assert.True(ui.message_rateapp.activeSelf);
		Run("OpenRateApp");
		Assert.Contains(Host.records, r => r.StartsWith("OpenURL market://details?id="));
		Assert.True(PlayerPrefs.HasKey("SkipRate"));
		// With SkipRate saved, the next round shows no rating prompt and the interstitial appears
		// instead.
		Run("StartQuickLocal", "DismissEndScreen", "wait 0.5");
		Assert.False(ui.message_rateapp.activeSelf);
		Assert.Contains("interstitial shown YOUR_INTERSTITIAL_AD_UNIT_ID", Host.records);
		Assert.True(ui.musicplayer.GetComponent<AudioSource>().isPlaying);
		// No fill: the music comes back all the same.
		GoogleMobileAds.Api.InterstitialAd.fill = false;
		Run("StartQuickLocal", "DismissEndScreen", "wait 0.5");
		Assert.True(ui.musicplayer.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void DraggingTheBoardPansTheCameraWhichEasesBackInsideItsLimits()
	{
		StartLocal();
		Run("press 900 300", "drag 700 100");
		Vector3 moved = Camera.main.transform.position;
		Assert.True(moved.x > 0 && moved.z > 78);
		Run("release", "wait 0.2");
		Assert.True(Camera.main.transform.position.x > moved.x);
		// Dragging across the full width pushes the camera past its limit; three seconds later it
		// has eased back within 9.01 of the centre on x.
		Run("press 300 300", "drag 1080 300", "drag 1080 300", "release", "wait 3");
		Assert.InRange(Camera.main.transform.position.x, -9.01f, 9.01f);
		fire.Fire(0, new Vector3(0, 0, 1), 6);
		// The shake lasts only some frames after the landing, so turns.shaking is sampled each
		// frame over 90 frames instead of read once.
		bool shook = false;
		for (int frame = 0; frame < 90; frame++)
		{
			player.Frames(1);
			shook |= turns.shaking;
		}
		Assert.True(shook);
		// The aim leads the camera the way the shot goes: south for black.
		player.Wait(3);
		Aim("1", 0, 300);
		Assert.True(Camera.main.transform.position.z < ui.camPositions[0].z);
	}

	[Fact]
	public void OptionsAreSavedAndAppliedAtTheNextLaunch()
	{
		// A fresh prefs file already has HasRun and Shadows written by the first launch, before
		// any option is touched.
		Assert.True(PlayerPrefs.HasKey("HasRun") && PlayerPrefs.HasKey("Shadows"));
		Run("ShowOptions");
		Assert.True(ui.toggle_shadows.GetComponent<UIToggle>().value);
		Run("ToggleShadows", "ToggleAntialiasing", "ToggleFiltering");
		Assert.Equal(LightShadows.None, ui.light1.shadows);
		Assert.Equal(8, QualitySettings.antiAliasing);
		Assert.Equal(AnisotropicFiltering.Disable, QualitySettings.anisotropicFiltering);
		Run("SetMainVolume 0.7", "SetMusicVolume 0.3", "SetMusicTrack ParadoxicIll - Further On");
		Assert.Equal(0.7f, AudioListener.volume);
		// A value of 0.0005 is not taken: the slider keeps 0.7, as the green colour slider keeps
		// 0.8 in the colour test.
		Run("SetMainVolume 0.0005");
		Assert.Equal(0.7f, GameObject.Find("main_volume").GetComponent<UISlider>().value);
		Run("HideOptions");
		Assert.False(ui.screen_options.activeSelf);
		Relaunch();
		// The second Relaunch saves again after a launch that only loaded the options, and the
		// values must come through both.
		Relaunch();
		AudioSource music = ui.musicplayer.GetComponent<AudioSource>();
		Assert.Equal(0.3f, music.volume);
		Assert.Same(ui.clip3, music.clip);
		Assert.Equal(0.7f, AudioListener.volume);
		Assert.Equal(LightShadows.None, ui.light1.shadows);
		Assert.Equal(AnisotropicFiltering.Disable, QualitySettings.anisotropicFiltering);
		Run("ShowOptions");
		Assert.Equal(0.3f, GameObject.Find("music_volume").GetComponent<UISlider>().value);
	}

	[Fact]
	public void TheTrackListShowsTheSavedTrackAndTheFirstPickPlays()
	{
		// The track is saved before the options screen first opens, so the popup must read it from
		// the prefs.
		PlayerPrefs.SetString("MusicTrack", "Kevin MacLeod - Basement Floor");
		Run("ShowOptions");
		Assert.Equal("Kevin MacLeod - Basement Floor", GameObject.Find("track_list").GetComponent<UIPopupList>().value);
		Run("SetMusicTrack ParadoxicIll - Further On");
		Assert.Same(ui.clip3, ui.musicplayer.GetComponent<AudioSource>().clip);
		Assert.Equal("ParadoxicIll - Further On", PlayerPrefs.GetString("MusicTrack"));
	}

	[Fact]
	public void ColourSlidersSetAndSaveTheMaterials()
	{
		Run("ShowCustomize", "SetMainColor RedSlider 0.3", "SetAccentColor BlueSlider 0.9");
		Assert.Equal(new Color(0.3f, 0.75f, 0, 1), ui.towermaterial.GetColor("_Color"));
		Assert.Equal(0.9f, ui.mainmaterial.GetColor("_SpecColor2").b);
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("MainRed"));
		// 0.0005 is not taken: the green slider keeps 0.8 and no MainGreen key is written, so
		// after the relaunch only red comes back changed.
		Run("SetMainColor GreenSlider 0.0005");
		Assert.Equal(0.8f, GameObject.Find("main_green").GetComponent<UISlider>().value);
		Assert.False(PlayerPrefs.HasKey("MainGreen"));
		Run("HideCustomize");
		Assert.False(ui.screen_customize.activeSelf);
		Relaunch();
		Run("ShowCustomize");
		Assert.Equal(0.3f, GameObject.Find("main_red").GetComponent<UISlider>().value);
		Assert.Equal(0.8f, GameObject.Find("main_green").GetComponent<UISlider>().value);
	}

	[Fact]
	public void LeavingAMatchResetsTheBoardAndReturnsToTheMenu()
	{
		StartLocal();
		Shoot(0, 0, 1, 6);
		Run("ToggleInGameMenuVisibility");
		Assert.True(ui.ingame_menu_active);
		Assert.Equal(1f, ui.ingame_menu_ui.GetComponent<TweenAlpha>().alpha);
		Run("DisconnectFromGame", "wait 0.1");
		Assert.Empty(turns.dynamics_container.transform);
		Assert.False(ui.ingame_menu_active);
		Assert.True(ui.menu_active && ui.menu_ui.activeSelf);
		Run("GoBackToStartFromLocal");
		// After going back, the intro screen's tween is fully shown and the local screen's is
		// faded out.
		Assert.Equal(1f, ui.screen_intro.GetComponent<TweenAlpha>().alpha);
		Assert.Equal(0f, ui.screen_local.GetComponent<TweenAlpha>().alpha);
	}
}
