/*
 * Drives the game from text commands. The constructor builds the scene through Scene.Build, caches
 * the Manager's UIManager, TurnManager and FireTower, and runs one frame. Main passes each
 * standard-input line to Run, which splits it and calls Command. Command handles pointer, timing,
 * widget and display commands itself, passes games-service commands to Service, and otherwise
 * calls a parameterless public UIManager method by name. Pointer and button commands run frames
 * after acting; toggle, sliders and service commands run none. Show prints the visible state as
 * text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using GooglePlayGames;

/// <summary>
/// The example host: does the engine's part. It builds the scene, runs frames of 1/30 s on the engine
/// stand-in and reads one command a line from standard input (README.md lists them).
/// </summary>
public class Player
{
	/// <summary>
	/// Length of one frame in seconds; each frame that Frames runs advances by exactly this much.
	/// </summary>
	public const float step = 1f / 30;
	public GameObject manager;
	public UIManager ui;
	public TurnManager turns;
	public FireTower fire;
	/// <summary>
	/// Last pointer position, kept between commands so that release and drag start where the
	/// previous press or drag ended.
	/// </summary>
	float pointer_x, pointer_y;

	public Player()
	{
		manager = Scene.Build();
		ui = manager.GetComponent<UIManager>();
		turns = manager.GetComponent<TurnManager>();
		fire = manager.GetComponent<FireTower>();
		// One frame runs before any command is read, so the first command meets a scene that has
		// already been stepped once.
		Frames(1);
	}

	public static void Main()
	{
		Player player = new Player();
		string line;
		while ((line = Console.ReadLine()) != null) player.Run(line);
		// The engine writes the PlayerPrefs when the app quits.
		PlayerPrefs.Save();
	}

	public void Frames(int count) { for (int i = 0; i < count; i++) Host.Step(step); }

	/// <summary>
	/// Rounds up to whole frames, and the 0.001 keeps float error from pushing an exact multiple
	/// one frame over. For example, 1 s gives 30 frames, 0.05 s gives 1.5, rounded up to 2, and 0 s
	/// gives none.
	/// </summary>
	public void Wait(float seconds) { Frames((int) Math.Ceiling(seconds / step - 0.001f)); }

	static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

	public void Run(string line)
	{
		line = line.Trim();
		// Skipping blank lines and lines that start with # lets input carry comments, and also
		// keeps word[0] from being read on an empty split.
		if (line == "" || line.StartsWith("#")) return;
		string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Everything after the first word, trimmed, with its inner spaces kept; toggle and
		// SetMusicTrack use it as a name and recv uses it as message text.
		string rest = line.Substring(word[0].Length).Trim();
		try
		{
			// A missing argument throws IndexOutOfRangeException and a non-number throws
			// FormatException. Both are reported as bad arguments instead of ending the input
			// loop; any other exception still leaves Run.
			if (!Command(word, rest)) Console.WriteLine("unknown command: " + line);
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
		{
			Console.WriteLine("bad arguments: " + line);
		}
	}

	bool Command(string[] word, string rest)
	{
		switch (word[0])
		{
			case "press":
			case "release":
				// Only press takes coordinates; release reuses the stored position, so the pointer
				// lifts where it last was.
				if (word[0] == "press")
				{
					pointer_x = Number(word[1]);
					pointer_y = Number(word[2]);
				}
				Host.SetPointer(pointer_x, pointer_y, word[0] == "press");
				Frames(1);
				return true;
			case "drag":
				float x = Number(word[1]), y = Number(word[2]);
				// Ten equal steps, one frame each, ending exactly on the target. For example, from
				// (0, 0) to (100, 50) the pointer passes (10, 5), (20, 10) and so on up to (100,
				// 50).
				for (int i = 1; i <= 10; i++)
				{
					Host.SetPointer(pointer_x + (x - pointer_x) * i / 10, pointer_y + (y - pointer_y) * i / 10, true);
					Frames(1);
				}
				pointer_x = x;
				pointer_y = y;
				return true;
			case "wait":
				Wait(Number(word[1]));
				return true;
			case "toggle":
				GameObject target = Scene.objects.Find(o => o.name == rest);
				if (target == null) return false;
				target.SetActive(!target.activeSelf);
				return true;
			case "show":
				Show();
				return true;
			case "SetMainColor":
			case "SetAccentColor":
				// The slider's object name is built from the command and the slider's tag:
				// SetMainColor RedSlider 0.5 sets main_red to 0.5.
				return Slide((word[0] == "SetMainColor" ? "main_" : "accent_") + word[1].Replace("Slider", "").ToLower(), Number(word[2]));
			case "SetMainVolume":
				return Slide("main_volume", Number(word[1]));
			case "SetMusicVolume":
				return Slide("music_volume", Number(word[1]));
			case "SetMusicTrack":
				GameObject list = GameObject.Find("track_list");
				// Closed returns true, so a null find is not also reported as an unknown command.
				if (list == null) return Closed();
				list.GetComponent<UIPopupList>().value = rest;
				return true;
		}
		if (Service(word, rest)) return true;
		// Any other word is tried as a public parameterless UIManager instance method, and a match
		// is invoked through SendMessage on the Manager.
		MethodInfo button = typeof(UIManager).GetMethod(word[0], BindingFlags.Instance | BindingFlags.Public, Type.EmptyTypes);
		// Extra words are refused rather than ignored, so a method name followed by arguments
		// counts as unknown.
		if (button == null || word.Length > 1) return false;
		// The scene's in-game menu button also plays the menu's fade while the menu is open, as UIManager does with each call of it.
		bool fade = word[0] == "ToggleInGameMenuVisibility";
		// ingame_menu_active is read before and after the call. If the call flips it, exactly one
		// of the two sends fires: before the call when closing, after it when opening.
		if (fade && ui.ingame_menu_active) ui.ingame_menu_ui.SendMessage("OnClick");
		manager.SendMessage(word[0]);
		if (fade && ui.ingame_menu_active) ui.ingame_menu_ui.SendMessage("OnClick");
		Frames(1);
		return true;
	}

	// A slider moved by a person's finger: its value changes and the widget tells its handler.
	static bool Slide(string name, float value)
	{
		GameObject slider = GameObject.Find(name);
		if (slider == null) return Closed();
		slider.GetComponent<UISlider>().value = value;
		return true;
	}

	static bool Closed()
	{
		Console.WriteLine("that widget's screen is not open");
		return true;
	}

	// The games service's side, played by the host: sign-in, the board, the room, the opponent, invitations.
	bool Service(string[] word, string rest)
	{
		PlayGamesPlatform service = PlayGamesPlatform.Instance;
		// Stays true for commands without a result; room commands replace it with the client's own
		// result.
		bool done = true;
		switch (word[0])
		{
			case "signin":
				service.RefuseSignIn(word[1] == "refuse");
				break;
			case "score":
				service.PostScore(word[1], long.Parse(word[2]));
				break;
			case "invite":
				service.Invite(word[1], word.Length > 2 && word[2] == "auto");
				break;
			case "connect":
				done = service.RealTime.Connect(word[1], word[2]);
				break;
			case "fail":
				done = service.RealTime.FailRoom();
				break;
			case "recv":
				done = service.RealTime.Deliver(rest);
				break;
			case "leave":
				done = service.RealTime.OpponentLeaves();
				break;
			default:
				return false;
		}
		// A refused room command is reported here but still counts as handled.
		if (!done) Console.WriteLine("no room or opponent for that");
		return true;
	}

	/// <summary>
	/// Prints at most two decimals and drops trailing zeros; for example, x 0, y 16.004 and z 78.5
	/// print as (0, 16, 78.5).
	/// </summary>
	static string Text(Vector3 v) { return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z); }

	// What a player would see, as text.
	public void Show()
	{
		Console.WriteLine("turn: player {0} ({1}), {2:0.0} s left, fired {3}, winner {4}{5}", turns.current_player, turns.current_tag, turns.timeleft,
			turns.tower_fired, turns.winner, turns.game_over ? ", game over" : "");
		List<string> open = new List<string>();
		foreach (FieldInfo f in typeof(UIManager).GetFields())
		{
			GameObject go = f.GetValue(ui) as GameObject;
			// Only GameObject fields count, and only those active in the hierarchy, so a widget
			// under an inactive parent is left out.
			if (go == null || !go.activeInHierarchy) continue;
			UILabel label = go.GetComponent<UILabel>();
			TweenAlpha tween = go.GetComponent<TweenAlpha>();
			// An active label always prints its text. Any other object is listed as open only if
			// its field name marks a message, screen, menu or the intro group, and only if it has
			// no tween or its tween is at least half visible.
			if (label != null) Console.WriteLine("label {0}: {1}", f.Name, label.text);
			else if ((f.Name.StartsWith("message_") || f.Name.StartsWith("screen_") || f.Name.EndsWith("menu_ui") || f.Name == "intro_group") && (tween == null || tween.alpha >= 0.5f))
				open.Add(f.Name);
		}
		Console.WriteLine("open: " + string.Join(", ", open));
		Console.WriteLine("power: {0:0.00}, blocked {1}, ring {2:0.00}, selected {3}", fire.power, fire.shot_blocked, ui.powernumber_circle.GetComponent<UISprite>().fillAmount,
			fire.tower_selected ? fire.tower.name : "none");
		Console.WriteLine("camera: " + Text(Camera.main.transform.position));
		// Walls are not printed one by one; they are counted per tag.
		Dictionary<string, int> walls = new Dictionary<string, int>();
		foreach (Transform child in turns.dynamics_container.transform)
		{
			Tower tower = child.GetComponent<Tower>();
			if (tower != null)
			{
				Console.WriteLine("tower {0}: {1}, owner {2}, at {3}, screen {4}", child.name, child.tag, tower.owner, Text(child.position),
					Text(Camera.main.WorldToScreenPoint(child.position)));
				MainTower main = child.GetComponent<MainTower>();
				Console.WriteLine("tower {0} top: height {1:0.##}, scale {2:0.##}{3}", child.name, tower.spinning_top.transform.localPosition.y,
					tower.spinning_top.transform.localScale.x, main == null ? "" : string.Format(", wind {0:0} degrees", main.wind.transform.localEulerAngles.z));
				AudioSource sound = child.GetComponent<AudioSource>();
				Console.WriteLine("tower {0} sound: {1}, played {2:0.##} s ago", child.name, sound.clip.name, sound.time);
			}
			else if (child.GetComponent<Wall>() != null)
				walls[child.tag] = walls.TryGetValue(child.tag, out int n) ? n + 1 : 1;
		}
		foreach (KeyValuePair<string, int> w in walls) Console.WriteLine("walls {0}: {1}", w.Key, w.Value);
		Console.WriteLine("ground: at {0}, ambient {1}", Text(turns.ground.transform.position), RenderSettings.ambientLight);
		GameObject smoke = Scene.objects.Find(o => o.name == "fx_smoke");
		Console.WriteLine("fx_smoke: {0}, under {1}", smoke.activeSelf ? "active" : "inactive", smoke.transform.parent == null ? "none" : smoke.transform.parent.name);
		Console.WriteLine("fx_smoke_puff: scale {0:0.##}, fx_smoke emission rate {1:0.##}", Scene.objects.Find(o => o.name == "fx_smoke_puff").transform.localScale.x,
			smoke.particleSystem.emissionRate);
		Console.WriteLine("resolution: " + Scene.objects.Find(o => o.name == "resolution").GetComponent<GUIText>().text);
		// Every built object is checked, but only active sliders and popup lists are printed, each
		// with its current value.
		foreach (GameObject widget in Scene.objects)
			if (widget.activeInHierarchy && widget.GetComponent<UISlider>() != null) Console.WriteLine("slider {0}: {1:0.###}", widget.name, widget.GetComponent<UISlider>().value);
			else if (widget.activeInHierarchy && widget.GetComponent<UIPopupList>() != null) Console.WriteLine("list {0}: {1}", widget.name, widget.GetComponent<UIPopupList>().value);
		AudioSource music = ui.musicplayer.GetComponent<AudioSource>();
		Console.WriteLine("music: {0}, volume {1:0.###}, {2}", music.clip.name, music.volume, music.isPlaying ? "playing" : "paused");
		Console.WriteLine("shadows {0}, antialiasing {1}, filtering {2}, listener volume {3:0.###}", ui.light1.shadows, QualitySettings.antiAliasing,
			QualitySettings.anisotropicFiltering, AudioListener.volume);
		// Index 0 of redmats and blackmats is the tower material that Scene puts there.
		foreach (Material m in new[] { ui.mainmaterial, ui.towermaterial, ui.redmats[0], ui.blackmats[0] })
			Console.WriteLine("material {0}: _Color {1}, _SpecColor2 {2}", m.name, m.GetColor("_Color"), m.GetColor("_SpecColor2"));
		foreach (string record in Host.records) Console.WriteLine("recorded: " + record);
	}
}
