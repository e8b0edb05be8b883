/*
 * Builds, in one call, everything the game expects to find. Build resets the shared service, ad
 * and multiplayer state, then makes the camera and the Manager with its components. It continues
 * with the ground and start positions, the tower and wall prefabs, the particle objects, the UI
 * widgets and the helper objects, and returns the Manager. Every object goes through Make, which
 * records it in objects, so Build clears that list first. TowerPrefab and WallPrefab assemble
 * prefabs from Make, Part and Paint and hand them to Host.MakePrefab.
 */
using UnityEngine;

/// <summary>
/// Builds the game's scene in code, as the editor would have set it up: camera, Manager, field, prefabs,
/// particle objects, UI objects and the helper scripts. The example host and the tests both build it here.
/// Missing art is a blank placeholder: a material with a colour.
/// </summary>
public static class Scene
{
	// Every object the scene was built with, active or not, for the host's toggle command.
	public static System.Collections.Generic.List<GameObject> objects = new System.Collections.Generic.List<GameObject>();

	public static GameObject Build()
	{
		// Shared static state is reset before anything is made. Each build therefore starts with
		// no room, no held invitation, no ad game id, ready videos and filled interstitials.
		Host.Reset();
		objects.Clear();
		GooglePlayGames.PlayGamesPlatform.Reset();
		UnityEngine.Advertisements.Advertisement.game_id = null;
		UnityEngine.Advertisements.Advertisement.video_ready = true;
		GoogleMobileAds.Api.InterstitialAd.fill = true;
		MultiPlayerManager.Instance = null;
		InvitationManager.Instance.Clear();
		Screen.width = 1080;
		Screen.height = 1920;
		RenderSettings.ambientLight = new Color(0.4f, 0.4f, 0.45f);

		GameObject cam = Make("Main Camera", null, "MainCamera");
		cam.AddComponent<Camera>();
		cam.AddComponent<AudioSource>();
		// The camera sits 16 up at z 78, pitched down 60 degrees; z 78 lies inside the
		// CameraManager bounds set below, 69 to 87.
		cam.transform.position = new Vector3(0, 16, 78);
		cam.transform.rotation = Quaternion.Euler(60, 0, 0);

		// Each side gets three materials in the order redmats and blackmats use below: tower,
		// wall, and the static material that WallPrefab receives as hardened.
		Material red_tower = Paint("red tower", 0.8f, 0.1f, 0.1f), red_wall = Paint("red wall", 0.7f, 0.1f, 0.1f), red_static = Paint("red static", 1, 0.4f, 0.4f);
		Material black_tower = Paint("black tower", 0.1f, 0.1f, 0.1f), black_wall = Paint("black wall", 0.15f, 0.15f, 0.15f), black_static = Paint("black static", 0.4f, 0.4f, 0.4f);

		// The Manager tag is what MultiPlayerManager looks it up by; all the gameplay and UI
		// components share this one object.
		GameObject manager = Make("Manager", null, "Manager");
		TurnManager turns = manager.AddComponent<TurnManager>();
		FireTower fire = manager.AddComponent<FireTower>();
		CameraManager camera = manager.AddComponent<CameraManager>();
		UIManager ui = manager.AddComponent<UIManager>();
		manager.AddComponent<ObjectPool>();

		turns.dynamics_container = Make("Dynamics");
		turns.ground = Make("Ground");
		// A box 1 high centred at y -0.5, so its top is at y 0; it spans x -100 to 100 and z 0 to
		// 200.
		turns.ground.transform.position = new Vector3(0, -0.5f, 100);
		turns.ground.transform.localScale = new Vector3(200, 1, 200);
		turns.ground.AddComponent<BoxCollider>();
		turns.groundmaterial = Paint("ground", 0.3f, 0.25f, 0.2f);
		turns.ground.AddComponent<Renderer>().material = turns.groundmaterial;
		turns.red_start_pos = new Vector3(0, 0, 84);
		turns.black_start_pos = new Vector3(0, 0, 98);
		// Walls are made before towers because each tower prefab holds its side's wall prefab.
		// Layer 9 is red and layer 8 is black.
		GameObject red_wall_prefab = WallPrefab("RedWall", 9, red_wall, red_static), black_wall_prefab = WallPrefab("BlackWall", 8, black_wall, black_static);
		// Owner -1 marks an ordinary tower; only the main towers get an owner and id, red 0 and
		// black 1.
		turns.red_tower_prefab = TowerPrefab("RedTower", "RedFlying", 9, red_tower, red_wall_prefab, -1);
		turns.black_tower_prefab = TowerPrefab("BlackTower", "BlackFlying", 8, black_tower, black_wall_prefab, -1);
		turns.red_main_prefab = TowerPrefab("RedMain", "Red", 9, red_tower, red_wall_prefab, 0);
		turns.black_main_prefab = TowerPrefab("BlackMain", "Black", 8, black_tower, black_wall_prefab, 1);
		turns.tower_prefab = turns.red_tower_prefab;

		fire.maxdistance = 5;
		fire.firedistance = 6;
		// A line from (0, 0) to (1, 1) with slope 1 at both ends, so it returns its input over
		// that range.
		fire.powercurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
		fire.drag_circle = Make("DragCircle");
		fire.drag_circle.AddComponent<BoxCollider>();
		// Parked at (100, 100, 100), away from the field.
		fire.drag_circle.transform.position = new Vector3(100, 100, 100);
		fire.drag_circle.transform.localScale = new Vector3(0.1f, 0.02f, 0.1f);
		fire.tower_marker = Make("TowerMarker");
		fire.tower_marker.transform.position = new Vector3(100, 100, 100);
		fire.leftindicator = Make("LeftIndicator");
		fire.rightindicator = Make("RightIndicator");
		fire.drawbackline = Make("DrawBackLine");
		fire.dragsound = Clip("drag");
		fire.selectsound = Clip("select");

		camera.dragspeed = 0.1f;
		camera.stopspeed = 3;
		// Camera bounds are x from -9 to 9 and z from 69 to 87.
		camera.cam_min = new Vector3(-9, 0, 69);
		camera.cam_max = new Vector3(9, 0, 87);

		foreach (string name in new[] { "ps_tower_land", "ps_tower_kill", "ps_tower_kill_smoke", "ps_tower_kill_black", "ps_tower_kill_debris", "ps_tower_kill_scorch",
			"ps_wall_land", "ps_wall_kill", "ps_wall_kill_smoke", "ps_wall_kill_black", "ps_wall_kill_debris", "ps_wall_dead_smoke", "ps_maintower_kill" })
			Make(name).AddComponent<ParticleSystem>();

		ui.camPositions = new[] { cam.transform.position };
		ui.light1 = Make("Light").AddComponent<Light>();
		ui.musicplayer = Make("Music");
		AudioSource music = ui.musicplayer.AddComponent<AudioSource>();
		music.volume = 0.5f;
		ui.clip1 = Clip("Tony Bullard - Don't hurt me Jan Hammer");
		ui.clip2 = Clip("Kevin MacLeod - Basement Floor");
		ui.clip3 = Clip("ParadoxicIll - Further On");
		// Music starts on the first clip, which the track list below also shows as its value.
		music.clip = ui.clip1;
		music.Play();
		ui.mainmaterial = Paint("main", 0.8f, 0.75f, 0);
		ui.towermaterial = Paint("tower", 0.8f, 0.75f, 0);
		ui.redmats = new[] { red_tower, red_wall, red_static };
		ui.blackmats = new[] { black_tower, black_wall, black_static };

		// Objects played by a tween on a click, shown at alpha 1; those inactive until opened are made inactive below.
		ui.graphic_mars = Tween("graphic_mars");
		ui.menu_ui = Tween("menu_ui");
		// The menu's fade hides it, or shows it again, once played.
		TweenAlpha menu_fade = ui.menu_ui.GetComponent<TweenAlpha>();
		menu_fade.eventReceiver = manager;
		menu_fade.callWhenFinished = "ToggleMenuVisibility";
		// Alpha 0 marks what starts hidden: the in-game menu, the local and online screens,
		// black's turn banner, and every intro graphic but the first.
		ui.ingame_menu_ui = Tween("ingame_menu_ui", 0);
		ui.screen_intro = Tween("screen_intro");
		ui.screen_local = Tween("screen_local", 0);
		ui.screen_online = Tween("screen_online", 0);
		ui.red_turn = Tween("red_turn");
		ui.black_turn = Tween("black_turn", 0);
		ui.intro_graphics = new GameObject[5];
		for (int i = 0; i < 5; i++) ui.intro_graphics[i] = Tween("intro_graphic_" + i, i == 0 ? 1 : 0);
		ui.ingame_display_ui = Make("ingame_display_ui");
		ui.message_logging_in = Make("message_logging_in");
		ui.message_game_over = Make("message_game_over");
		ui.message_login_failed = Make("message_login_failed");
		ui.message_incoming_invitation = Make("message_incoming_invitation");
		ui.message_loadprogress = Make("message_loadprogress");
		ui.message_error = Make("message_error");
		ui.message_rateapp = Make("message_rateapp");
		ui.message_options = Make("message_options");
		ui.screen_customize = Make("screen_customize");
		ui.screen_options = Make("screen_options");
		ui.intro_group = Make("intro_group");
		ui.shot_blocked_warning = Make("shot_blocked_warning");
		ui.button_disconnect = Make("button_disconnect");
		ui.button_rankings = Make("button_rankings");
		// These are made inactive only after all of them exist; ingame_menu_ui is the only one
		// that is also at alpha 0.
		foreach (GameObject closed in new[] { ui.ingame_menu_ui, ui.message_logging_in, ui.message_game_over, ui.message_login_failed, ui.message_incoming_invitation,
			ui.message_loadprogress, ui.message_error, ui.message_rateapp, ui.message_options, ui.screen_customize, ui.screen_options, ui.intro_group, ui.shot_blocked_warning })
			closed.SetActive(false);
		ui.turnsentence = Label("turnsentence", "");
		// turnsentence is the only label that also gets a fade.
		ui.turnsentence.AddComponent<TweenAlpha>();
		ui.timesentence = Label("timesentence", "");
		ui.red_name = Label("red_name", "");
		ui.black_name = Label("black_name", "");
		ui.red_number = Label("red_number", "");
		ui.black_number = Label("black_number", "");
		ui.powernumber = Label("powernumber", "");
		ui.winnerlabel = Label("winnerlabel", "");
		ui.errorlabel = Label("errorlabel", "");
		ui.label_toprank = Label("label_toprank", "");
		ui.intro_text = Label("intro_text", "[b]1/5[/b]     Welcome!");
		// intro_text sits under intro_group, so it stays hidden while the group is inactive.
		ui.intro_text.transform.parent = ui.intro_group.transform;
		ui.powernumber_circle = Make("powernumber_circle");
		ui.powernumber_circle.AddComponent<UISprite>();
		ui.progressbar = Make("progressbar");
		ui.progressbar.AddComponent<UISlider>();
		ui.toggle_shadows = Toggle("toggle_shadows", ui.screen_options);
		ui.toggle_antialiasing = Toggle("toggle_antialiasing", ui.screen_options);
		ui.toggle_anisotropy = Toggle("toggle_anisotropy", ui.screen_options);
		// The sliders start at 0, the track list on the first track; each tells the Manager's handler of its values.
		foreach (string kind in new[] { "Main", "Accent" })
			foreach (string channel in new[] { "Red", "Green", "Blue" })
				Slider(kind.ToLower() + "_" + channel.ToLower(), ui.screen_customize, channel + "Slider", manager, "Set" + kind + "Color");
		// From the loop above, for example, the main red slider is main_red, tagged RedSlider,
		// under screen_customize, sending to SetMainColor. The two volume sliders have no tag.
		Slider("main_volume", ui.screen_options, null, manager, "SetMainVolume");
		Slider("music_volume", ui.screen_options, null, manager, "SetMusicVolume");
		UIPopupList tracks = Make("track_list", ui.screen_options.transform).AddComponent<UIPopupList>();
		tracks.value = ui.clip1.name;
		tracks.eventReceiver = manager;
		tracks.functionName = "SetMusicTrack";

		// The helper scripts: a pooled effect, the resolution readout and the screenshot taker.
		GameObject effect = Make("fx_smoke");
		effect.AddComponent<ParticleSystem>();
		// fx_smoke gets a two-second pooling timer, and fx_smoke_puff under it a two-second
		// scale-down.
		effect.AddComponent<TimedObjectPooler>().timeOut = 2;
		GameObject shrink = Make("fx_smoke_puff", effect.transform);
		shrink.AddComponent<ScaleDown>().maxtime = 2;
		Make("resolution").AddComponent<GUIText>().gameObject.AddComponent<Resolution_sebug>();
		GameObject shot = Make("screenshot");
		shot.AddComponent<screen>();
		shot.SetActive(false);
		return manager;
	}

	/// <summary>
	/// Every created object passes through here, so objects holds all of them in creation order;
	/// tag and parent are set only when given.
	/// </summary>
	static GameObject Make(string name, Transform parent = null, string tag = null)
	{
		GameObject go = new GameObject(name);
		objects.Add(go);
		if (tag != null) go.tag = tag;
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	static GameObject Part(string name, GameObject parent, Material material, float height)
	{
		GameObject part = Make(name, parent.transform);
		// A part takes its parent's layer and sits straight above the parent's origin at the given
		// height; a null material means no Renderer.
		part.layer = parent.layer;
		part.transform.localPosition = new Vector3(0, height, 0);
		if (material != null) part.AddComponent<Renderer>().material = material;
		return part;
	}

	static Material Paint(string name, float r, float g, float b)
	{
		Material m = new Material { name = name };
		m.SetColor("_Color", new Color(r, g, b));
		m.SetColor("_SpecColor2", new Color(r, g, b));
		return m;
	}

	static AudioClip Clip(string name) { return new AudioClip { name = name }; }

	static GameObject Tween(string name, float alpha = 1)
	{
		GameObject go = Make(name);
		go.AddComponent<TweenAlpha>().alpha = alpha;
		return go;
	}

	static GameObject Label(string name, string text)
	{
		GameObject go = Make(name);
		go.AddComponent<UILabel>().text = text;
		return go;
	}

	static GameObject Toggle(string name, GameObject parent)
	{
		GameObject go = Make(name, parent.transform);
		go.AddComponent<UIToggle>();
		return go;
	}

	static void Slider(string name, GameObject screen, string tag, GameObject receiver, string handler)
	{
		UISlider slider = Make(name, screen.transform, tag).AddComponent<UISlider>();
		slider.eventReceiver = receiver;
		slider.functionName = handler;
	}

	// A tower flies over 0.3 s per unit of power on an arc as high as that time; main towers (owner 0 or 1) hold the start.
	static GameObject TowerPrefab(string name, string tag, int layer, Material material, GameObject wall, int owner)
	{
		GameObject go = Make(name, null, tag);
		go.layer = layer;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		// The trigger box is 0.8 wide and deep and 1 high, centred 0.6 up, so it spans y 0.1 to
		// 1.1.
		box.center = new Vector3(0, 0.6f, 0);
		box.size = new Vector3(0.8f, 1, 0.8f);
		go.AddComponent<AudioSource>();
		Tower tower = go.AddComponent<Tower>();
		tower.wall_prefab = wall;
		// fly_curve rises from 0 to 1 at the midpoint and falls back to 0, with slope 4 at both
		// ends; lerp_curve maps 0 to 1 as an identity.
		tower.fly_curve = new AnimationCurve(new Keyframe(0, 0, 4, 4), new Keyframe(0.5f, 1), new Keyframe(1, 0, -4, -4));
		tower.lerp_curve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
		tower.speed = 0.3f;
		tower.wallsize = 1;
		tower.graphics = Part("graphics", go, material, 0.5f);
		tower.spinning_top = Part("spinning_top", go, material, -0.2f);
		tower.spinning_top.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
		tower.spinning_top.AddComponent<RotateTop>();
		tower.popsound = Clip("pop");
		tower.landsound = Clip("land");
		tower.killsound = Clip("kill");
		if (owner >= 0)
		{
			// For a main tower, tower_id and owner both take the owner value.
			tower.tower_id = tower.owner = owner;
			go.GetComponent<AudioSource>().clip = Clip("hum");
			MainTower main = go.AddComponent<MainTower>();
			main.spinning_top = tower.spinning_top;
			main.wind = Part("wind", go, null, 1.5f);
			main.wind.AddComponent<Rotate>();
		}
		// The prefab is handed over only after all its parts and components are attached.
		Host.MakePrefab(go);
		return go;
	}

	// A wall piece is 0.25 wide, 0.4 high and wallsize long; it lies half sunk in the ground.
	static GameObject WallPrefab(string name, int layer, Material normal, Material hardened)
	{
		GameObject go = Make(name);
		go.layer = layer;
		go.transform.localScale = new Vector3(0.25f, 0.4f, 1);
		go.AddComponent<BoxCollider>().isTrigger = true;
		go.AddComponent<AudioSource>();
		Wall wall = go.AddComponent<Wall>();
		wall.graphics = Part("graphics", go, normal, 0);
		// The emitter is 0.5 up in local units, which the parent's 0.4 height scale makes 0.2 in
		// the world.
		wall.emitter = Part("emitter", go, null, 0.5f);
		wall.emitter.AddComponent<ParticleSystem>();
		wall.normal_mat = normal;
		wall.static_mat = hardened;
		wall.popsound = Clip("pop");
		wall.landsound = Clip("land");
		wall.killsound = Clip("kill");
		Host.MakePrefab(go);
		return go;
	}
}
