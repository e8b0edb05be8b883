/*
 * Runs the game's user interface from one MonoBehaviour: menus, dialogs, options, the tutorial,
 * online sign-in and matchmaking, end-of-match achievements and ads. Update runs every frame. It
 * copies the menu state into TurnManager, polls InvitationManager and MultiPlayerManager to show
 * setup progress or errors or to start the match, and refreshes the in-game labels while
 * playing_game is true. The public methods are button handlers, and many of them open or close the
 * in-game overlay by pairing ToggleInGameMenuVisibility with an OnClick message. Settings live in
 * PlayerPrefs, and several options are stored as the presence of a key rather than its value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GoogleMobileAds.Api;

public class UIManager : MonoBehaviour 
{
	
	/// <summary>
	/// Kept in a field so that a failed first sign-in attempt can call Authenticate again with this
	/// same callback.
	/// </summary>
	private System.Action<bool> mAuthCallback;
	/// <summary>
	/// While true, PlayOnline passes true as Authenticate's second argument. The callback sets it
	/// to false after the first failure, so the retry passes false.
	/// </summary>
	private bool mAuthOnStart =true;
	
	public bool debug = false;
	
	public float smoothTime = 0.3F;
	/// <summary>
	/// Index 0 is the camera position restored whenever the player returns to the main menu.
	/// </summary>
	public Vector3[] camPositions;
	public long topranking = -1;
	public long playerranking = -1;
	
	private TurnManager turnmanager;
	private FireTower firetower;
	public Light light1;
	
	
	private Vector3 velocity = Vector3.zero;
	private Vector3 targetPosition = Vector3.zero;
	private Vector3 prevtargetPosition = Vector3.zero;
	
	/// <summary>
	/// Tracks whether the main menu is shown. ToggleMenu flips it together with the menu's OnClick,
	/// so the two must only change together.
	/// </summary>
	public bool menu_active = true;
	private bool authenticated = false;
	/// <summary>
	/// Set when an online match is requested or accepted. It gates the MultiPlayerManager state
	/// polling in Update and is cleared on failure, abort, finish or dismissal.
	/// </summary>
	private bool game_started	= false;
	/// <summary>
	/// True between ShowSettingUp and HideSettingUp. Update uses it to show the progress dialog
	/// only once and to hide it once the state leaves SettingUp.
	/// </summary>
	private bool setting_up = false;
	/// <summary>
	/// True from StartGame until the match is reset. While it is set, Update refreshes names, power
	/// and turn labels every frame.
	/// </summary>
	private bool playing_game = false;
	
	public GameObject graphic_mars;
	public GameObject menu_ui;
	public GameObject ingame_menu_ui;
	public GameObject ingame_display_ui;
	public GameObject message_logging_in;
	public GameObject message_game_over;
	public GameObject message_login_failed;
	public GameObject message_incoming_invitation;
	public GameObject message_loadprogress;
	public GameObject message_error;
	public GameObject message_rateapp;
	public GameObject message_options;
	public GameObject screen_intro;
	public GameObject screen_local;
	public GameObject screen_online;
	public GameObject screen_customize;
	public GameObject screen_options;
	public GameObject label_toprank;
	public GameObject progressbar;
	public GameObject errorlabel;
	public GameObject winnerlabel;
	public GameObject red_name;
	public GameObject black_name;
	public GameObject red_turn;
	public GameObject black_turn;
	public GameObject red_number;
	public GameObject black_number;
	public GameObject turnsentence;
	public GameObject timesentence;
	public GameObject powernumber;
	public GameObject powernumber_circle;
	public GameObject shot_blocked_warning;
	public GameObject musicplayer;
	public GameObject button_disconnect;
	public GameObject button_rankings;
	public GameObject toggle_shadows;
	public GameObject toggle_antialiasing;
	public GameObject toggle_anisotropy;
	
	public Material mainmaterial;
	public Material towermaterial;
	
	public GameObject[] intro_graphics;
	int current_col = 0;
	int current_tip = 0;
	/// <summary>
	/// Last player whose turn the indicators show. When it differs from turnmanager.current_player,
	/// Update flips the indicators once and caches the new value.
	/// </summary>
	int current_turn = -1;
	public GameObject intro_text;
	public GameObject intro_group;
	public AudioClip clip1;
	public AudioClip clip2;
	public AudioClip clip3;
	
	/// <summary>
	/// Invitation last read in Update, so AcceptInv can accept it after the player taps the dialog.
	/// </summary>
	Invitation inv;
	MultiPlayerManager.GameState gamestate;
	
	public bool ingame_menu_active = false;
	/// <summary>
	/// Records which quick-start button opened the tutorial (0 for local, 1 for online, -1 for
	/// none), so NextTip can start that game after the last tip.
	/// </summary>
	int tutorial_from = -1;
	
	/// <summary>
	/// False until SetMusicTrack has handled its first popup callback, which lets that first
	/// callback restore the saved track instead of overriding it.
	/// </summary>
	private bool tracklist_initialized = false;
	
	public Material[] blackmats;
	public Material[] redmats;
	
	public BannerView bannerView;
	
	/// <summary>
	/// Set before an online match through SetChallenged or SetChallenger, and cleared when the
	/// matching achievement is reported on a win.
	/// </summary>
	public bool challenged = false;
	public bool challenger = false;
	
	public bool ranks_loaded = false;
	
	// Use this for initialization
	void Start() 
	{
		// Both components are looked up by type name on this same GameObject and are used without
		// null checks afterwards.
		turnmanager = (TurnManager) gameObject.GetComponent("TurnManager");
		firetower   = (FireTower) gameObject.GetComponent("FireTower");
		
		// SeenTutorial is cleared on each launch, so the tutorial comes back every session unless
		// SkipTutorial is stored.
		if ( PlayerPrefs.HasKey("SeenTutorial") )
		{
			PlayerPrefs.DeleteKey("SeenTutorial");
		}
		
		AudioSource mplayer = musicplayer.GetComponent<AudioSource>();
		
		if ( PlayerPrefs.HasKey("MusicVolume") )
        {
			float mvol = PlayerPrefs.GetFloat("MusicVolume");
            mplayer.volume = mvol;
        }
		if ( PlayerPrefs.HasKey("MainVolume") )
        {
			float mvol = PlayerPrefs.GetFloat("MainVolume");
            AudioListener.volume = mvol;
        }
		
		if ( PlayerPrefs.HasKey("MusicTrack") )
		{
			string mtrack = PlayerPrefs.GetString("MusicTrack");
			print(mtrack);
			// The stored track name is compared with three fixed titles. A match assigns clip1,
			// clip2 or clip3 and plays it. Any other name leaves the clip unchanged.
			if ( mtrack == "Tony Bullard - Don't hurt me Jan Hammer" )
			{
				mplayer.clip = clip1;
				mplayer.Play();
			}
			if ( mtrack == "Kevin MacLeod - Basement Floor" )
			{
				mplayer.clip = clip2;
				mplayer.Play();
			}
			if ( mtrack == "ParadoxicIll - Further On" )
			{
				mplayer.clip = clip3;
				mplayer.Play();
			}
		}
		
		
        // On the first launch, Shadows and Filtering are switched on. The options below are read
        // only by whether their key exists, so the stored "true" text is never checked.
        if(!  PlayerPrefs.HasKey("HasRun") )
        {
        	PlayerPrefs.SetString("HasRun","true");
			
			PlayerPrefs.SetString("Shadows","true");
			PlayerPrefs.SetString("Filtering","true");
			PlayerPrefs.Save();
        }
		
		
		if (  PlayerPrefs.HasKey("Shadows") )
		{
			light1.shadows = LightShadows.Hard;
		}
		else
		{
			light1.shadows = LightShadows.None;
		}
		
		if (  PlayerPrefs.HasKey("Filtering") )
		{
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;
		}
		else
		{
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
		}
		
		// Antialiasing is only raised here, never lowered, so without the key the quality level's
		// own setting is kept.
		if (  PlayerPrefs.HasKey("Antialiasing") )
		{
			QualitySettings.antiAliasing = 8;
		}
		
		PlayerPrefs.Save();
		
		// Keeps the device screen on for the whole session.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// Unity Ads is initialized only where the platform reports support. ShowInterstitial later
		// checks readiness before trying a video.
		if (UnityEngine.Advertisements.Advertisement.isSupported) 
		{
				UnityEngine.Advertisements.Advertisement.allowPrecache = true;
				UnityEngine.Advertisements.Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
		} else 
		{
				Debug.Log("Platform not supported");
		}
		
	}

	// Update is called once per frame
	void Update () 
	{
		// TurnManager gets ui_active set while either menu is open, every frame.
		if ( menu_active || ingame_menu_active )
		{
			turnmanager.ui_active = true;
		}
		else
		{
			turnmanager.ui_active = false;
		}
		UILabel timesentence_label = (UILabel) timesentence.GetComponent("UILabel");
		// Mathf.Ceil rounds the remaining time up, so 4.2 s shows as "5 seconds left".
		timesentence_label.text = Mathf.Ceil(turnmanager.timeleft).ToString() + " seconds left";
		// ShowEndScreen opens the in-game menu, which sets ingame_menu_active, so this branch
		// fires once per win instead of every frame.
		if ( turnmanager.winner != -1 && ! ingame_menu_active )
		{
			ShowEndScreen(turnmanager.winner);
		}
		if ( MultiPlayerManager.Instance != null && MultiPlayerManager.Instance.State == MultiPlayerManager.GameState.Playing )
		{
			MultiPlayerManager.Instance.UpdateSelf(Time.deltaTime,0);
		}
		// Invitations and the matchmaking state are polled only for online play after sign-in.
		if ( ! turnmanager.local && authenticated )
		{
			inv = InvitationManager.Instance.Invitation;
	        if (inv != null)
	        {
	        	// An auto-accept invitation is cleared and accepted at once. Any other invitation
	        	// opens the overlay and shows the accept/decline dialog, which leads to AcceptInv
	        	// or DeclineInv.
	        	if ( InvitationManager.Instance.ShouldAutoAccept )
	        	{
	            	InvitationManager.Instance.Clear();
		            MultiPlayerManager.AcceptInvitation(inv.InvitationId);
		            
		            game_started = true;
	        	}
	        	else
	        	{
	        		if ( inv == null )
					{
						message_incoming_invitation.SetActive(false);
						return;
					}
	        		string inviter_name = null;
					// A missing inviter or display name falls back to the generic name "Someone".
					if ( inv.Inviter == null || inv.Inviter.DisplayName == null )
					{
						inviter_name = "Someone";
					}
					else
					{
						inviter_name = inv.Inviter.DisplayName;
					}
					
					if ( ! ingame_menu_active )
		            {
		            	ToggleInGameMenuVisibility();
		            	ingame_menu_ui.SendMessage("OnClick");
		            }
		            message_incoming_invitation.SetActive(true);
	        	}
	        }
	        
			if ( MultiPlayerManager.Instance != null && game_started )
			{
				// Maps each room state to the UI. SettingUp shows the dialog once and mirrors
				// RoomSetupProgress on the slider. Failure and abort show an error and reset any
				// running game. Finished clears both flags. Playing starts the local game once.
				switch (MultiPlayerManager.Instance.State)
				{
					case MultiPlayerManager.GameState.SettingUp:
						if ( ! setting_up )
						{
							ShowSettingUp();
						}
						UISlider progressbarslider = (UISlider) progressbar.GetComponent("UISlider");
						progressbarslider.sliderValue = MultiPlayerManager.Instance.RoomSetupProgress;
						break;
					case MultiPlayerManager.GameState.SetupFailed:
						game_started = false;
						ShowError("Connection denied! Try again later?");
						if ( playing_game )
						{
							playing_game = false;
							turnmanager.ResetGame();
						}
						break;
					case MultiPlayerManager.GameState.Aborted:
						game_started = false;
						ShowError("Game aborted.");
						if ( playing_game )
						{
							playing_game = false;
							turnmanager.ResetGame();
						}
						break;
					case MultiPlayerManager.GameState.Finished:
						game_started = false;
						playing_game = false;
						break;
					case MultiPlayerManager.GameState.Playing:
						if ( ! playing_game )
						{
							StartGame();
						}
						break;
					default:
						break;
				}
				// Closes the progress dialog as soon as the room leaves SettingUp, whatever state
				// it moved to.
				if ( setting_up && MultiPlayerManager.Instance.State != MultiPlayerManager.GameState.SettingUp )
				{
					HideSettingUp();
				}
			}
		}
		
		if ( playing_game )
		{
			UILabel name_label = (UILabel) red_name.GetComponent("UILabel");
			if ( ! turnmanager.local )
			{
				name_label.text = MultiPlayerManager.Instance.red_name;
			}
			else
			{
				name_label.text = "Player 1";
			}
			name_label = (UILabel) black_name.GetComponent("UILabel");
			if ( ! turnmanager.local )
			{
				name_label.text = MultiPlayerManager.Instance.black_name;
			}
			else
			{
				name_label.text = "Player 2";
			}
			UILabel powernumber_label = (UILabel) powernumber.GetComponent("UILabel");
			// The power gauge maps firetower.power from 0.3 to 1 onto 0 to 1 with 1.42857·p −
			// 0.428571. For example, p = 0.65 gives 0.5 and shows "50", and p = 1 shows "100".
			// Below 0.3 the formula would go negative, so the text shows "0".
			if ( firetower.power < 0.3 )
			{
				powernumber_label.text = "0";
			}
			else
			{
				powernumber_label.text = Mathf.Ceil( (float) ( 1.42857 * firetower.power - 0.428571f) *100).ToString();
			}
			button_disconnect.active = true;
			UISprite powernumber_circle_sprite = (UISprite) powernumber_circle.GetComponent("UISprite");
			// The same mapped value drives the circle's fill and the alpha of its colour.
			powernumber_circle_sprite.fillAmount = (float)(1.42857 * firetower.power - 0.428571f);
			powernumber_circle_sprite.color = new Color(0.6705f,1f,0.7803f, 1.42857f * firetower.power - 0.428571f );
			// A blocked shot blanks the number and the circle and shows the warning instead.
			if ( firetower.shot_blocked ) 
			{
				powernumber_label.text = string.Empty;
				powernumber_circle_sprite.fillAmount = 0;
				shot_blocked_warning.active = true;
			}
			else
			{
				shot_blocked_warning.active = false;
			}
			// On a change of turn, OnClick is sent to both turn indicators and the sentence so
			// their tweens flip once. current_col alternates between 0 and 1 at the same time.
			if ( current_turn != turnmanager.current_player )
			{
				current_col = ( current_col == 0 ) ? 1 : 0;
				red_turn.SendMessage("OnClick");
				black_turn.SendMessage("OnClick");
				turnsentence.SendMessage("OnClick");
				current_turn = turnmanager.current_player;
			}
			
			UILabel turnsentence_label = (UILabel) turnsentence.GetComponent("UILabel");
			// Online, the sentence depends on whether the current player is this device's my_id.
			// In a local game without a winner it is replaced by the player number.
			if ( current_turn == turnmanager.my_id && ! turnmanager.local )
			{
				turnsentence_label.text = "It's your move.";
			}
			else
			{
				turnsentence_label.text = "It's opponent's move.";
			}
			if ( turnmanager.winner == -1 && turnmanager.local )
			{
				if ( turnmanager.current_player == 0 )
				{
					turnsentence_label.text = "It's Player 1's move.";
				}
				if ( turnmanager.current_player == 1 )
				{
					turnsentence_label.text = "It's Player 2's move.";
				}
			}
		}
		else
		{
			button_disconnect.active = false;
		}
	}
	
	public void AbortLoading()
	{
		// Cleans up the match, closes the progress dialog and banner, then leaves the real-time
		// room.
		MultiPlayerManager.Instance.CleanUp();
		HideSettingUp();
		PlayGamesPlatform.Instance.RealTime.LeaveRoom();
	}
	
	public void NextTip()
	{
		UILabel intro_text_label = (UILabel) intro_text.GetComponent("UILabel");
		// current_tip is incremented before the switch, so the first tap shows tip 2/5. Each case
		// sends OnClick to the outgoing and the incoming graphic to swap them.
		current_tip++;
		switch (current_tip)
		{
			case 0:
				break;
			case 1:
				intro_graphics[0].SendMessage("OnClick");
				intro_graphics[1].SendMessage("OnClick");
				intro_text_label.text = "[b]2/5[/b]     Tap to select your tower, then tap and drag to throw an [b]Energy Node[/b].";
				break;
			case 2:
				intro_graphics[1].SendMessage("OnClick");
				intro_graphics[2].SendMessage("OnClick");
				intro_text_label.text = "[b]3/5[/b]     The tether connecting your Energy Nodes is [b]invulnerable for one turn[/b] after it is built.";
				break;
			case 3:
				intro_graphics[2].SendMessage("OnClick");
				intro_graphics[3].SendMessage("OnClick");
			 	intro_text_label.text = "[b]4/5[/b]     [b]Protect[/b] your network by skilled deployment of Energy Nodes";
				break;
			case 4:
				intro_graphics[3].SendMessage("OnClick");
				intro_graphics[4].SendMessage("OnClick");
				intro_text_label.text = "[b]5/5[/b]     [b]Cut all the tethers[/b] on the opponent's tower to win the match!";
				break;
			// After the fifth tip, the graphics return to the first one and the tutorial closes.
			// SeenTutorial is saved before the chosen quick start runs, so StartQuickLocal and
			// StartQuickOnline do not reopen the tutorial.
			default:
				intro_graphics[4].SendMessage("OnClick");
				intro_graphics[0].SendMessage("OnClick");
				intro_group.SetActive(false);
				if ( ingame_menu_active )
				{
					ingame_menu_ui.SendMessage("OnClick");
					ToggleInGameMenuVisibility();
				}
				current_tip = 0;
				PlayerPrefs.SetString("SeenTutorial","true");
				PlayerPrefs.Save();
				if ( tutorial_from == 0 )
				{
					StartQuickLocal();
				}
				if ( tutorial_from == 1 )
				{
					StartQuickOnline();
				}
				break;
		}
	}
	
	public void ShowTutorialLocal()
	{
		// Opens the overlay, restarts the tips at 0 and remembers that finishing them should start
		// a local game.
		if ( ! ingame_menu_active )
        {
            ToggleInGameMenuVisibility();
            ingame_menu_ui.SendMessage("OnClick");
        }
		current_tip = 0;
		intro_group.SetActive(true);
		tutorial_from = 0;
	}
	
	public void ShowTutorialOnline()
	{
		// Same as ShowTutorialLocal, but finishing the tips starts an online quick game.
		if ( ! ingame_menu_active )
        {
            ToggleInGameMenuVisibility();
            ingame_menu_ui.SendMessage("OnClick");
        }
		current_tip = 0;
		intro_group.SetActive(true);
		tutorial_from = 1;
	}
	
	public void SetRanks()
	{
		UILabel red_number_label = (UILabel) red_number.GetComponent("UILabel");
		UILabel black_number_label = (UILabel) black_number.GetComponent("UILabel");
		// Chooses, from the value of my_color, which of the two rank labels receives my_rank and
		// which receives opponent_rank.
		if ( turnmanager.my_color == "Red" )
		{
			black_number_label.text = turnmanager.my_rank.ToString();
			red_number_label.text = turnmanager.opponent_rank.ToString();
		}
		else
		{
			red_number_label.text = turnmanager.my_rank.ToString();
			black_number_label.text = turnmanager.opponent_rank.ToString();
		}
	}
	
	public void ShowError(string error_msg)
	{
		// An end-of-match screen already shown is not replaced by an error.
		if ( message_game_over.activeSelf )
		{
			return;
		}
		// HideSettingUp may close the overlay, so it runs before the overlay is reopened for the
		// error dialog.
		HideSettingUp();
		message_options.SetActive(false);
		if ( ! ingame_menu_active )
        {
            ToggleInGameMenuVisibility();
            ingame_menu_ui.SendMessage("OnClick");
        }
		message_error.SetActive(true);
		UILabel label = (UILabel) errorlabel.GetComponent("UILabel");
		label.text = error_msg;
		MultiPlayerManager.Instance.CleanUp();
	}
	
	public void DismissError()
	{
		message_error.SetActive(false);
		if ( ingame_menu_active )
        {
            ingame_menu_ui.SendMessage("OnClick");
            ToggleInGameMenuVisibility();
        }
		UILabel label = (UILabel) errorlabel.GetComponent("UILabel");
		label.text = string.Empty;
		turnmanager.ResetGame();
		playing_game = false;
		game_started = false;
		Camera.main.transform.position = camPositions[0];
        if ( ! menu_active )
        {
            ToggleMenuVisibility();
            ToggleMenu();
        }
		graphic_mars.SendMessage("OnClick");
		MultiPlayerManager.Instance.CleanUp();
		PlayGamesPlatform.Instance.RealTime.LeaveRoom();
	}
	
	public void ToggleTutorial()
	{
		// Only ever adds SkipTutorial. Nothing here removes it, so the choice stays until the
		// preference is deleted.
		if ( ! PlayerPrefs.HasKey("SkipTutorial") )
		{
			PlayerPrefs.SetString("SkipTutorial","true");
		}
		print("setpref");
		PlayerPrefs.Save();
	}
	
	public void DisconnectFromGame()
	{
		if ( ingame_menu_active )
        {
            ingame_menu_ui.SendMessage("OnClick");
            ToggleInGameMenuVisibility();
        }
		message_game_over.SetActive(false);
		turnmanager.ResetGame();
		playing_game = false;
		game_started = false;
		screen_options.SetActive(false);
		Camera.main.transform.position = camPositions[0];
        ToggleMenuVisibility();
        ToggleMenu();
		// graphic_mars gets OnPress after a local game and OnClick after an online game.
		if ( turnmanager.local )
		{
			graphic_mars.SendMessage("OnPress", true);
		}
		else
		{
			graphic_mars.SendMessage("OnClick", true);
		}
		// MultiPlayerManager may be null after a local game, so cleanup and leaving the room
		// happen only when an instance exists.
		if ( MultiPlayerManager.Instance != null )
		{
			MultiPlayerManager.Instance.CleanUp();
			PlayGamesPlatform.Instance.RealTime.LeaveRoom();
		}
	}
	
	public void ShowSettingUp()
	{
		setting_up = true;
		if ( ! ingame_menu_active )
        {
            ToggleInGameMenuVisibility();
            ingame_menu_ui.SendMessage("OnClick");
        }
		
		bannerView = new BannerView("YOUR_BANNER_AD_UNIT_ID", AdSize.Banner, AdPosition.Top);
		// Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();

        // Load the banner with the request.
        bannerView.LoadAd(request);
		message_loadprogress.SetActive(true);
	}
	
	public void HideSettingUp()
	{
		// Closes the overlay in the reverse order of ShowSettingUp: OnClick first, then the
		// visibility toggle.
		if ( ingame_menu_active )
        {
            ingame_menu_ui.SendMessage("OnClick");
            ToggleInGameMenuVisibility();
        }
		message_loadprogress.SetActive(false);
		setting_up = false;
		if ( bannerView != null )
		{
			bannerView.Destroy();
		}
	}
	
	public void AcceptInv()
	{
		message_incoming_invitation.SetActive(false);
		if ( ingame_menu_active )
        {
            ingame_menu_ui.SendMessage("OnClick");
            ToggleInGameMenuVisibility();
        }
		InvitationManager.Instance.Clear();
        MultiPlayerManager.AcceptInvitation(inv.InvitationId);
        game_started = true;
	}
	
	public void DeclineInv()
	{
		message_incoming_invitation.SetActive(false);
		if ( ingame_menu_active )
        {
            ingame_menu_ui.SendMessage("OnClick");
            ToggleInGameMenuVisibility();
        }
		message_incoming_invitation.SetActive(false);
		// Removes the pending invitation through InvitationManager after the dialog is closed.
		InvitationManager.Instance.DeclineInvitation();
	}
	
	
	public void SignOut()
	{
		PlayGamesPlatform.Instance.SignOut();
		turnmanager.local = true;
		authenticated = false;
		GoBackToStartFromOnline();
	}
	
	public void SetAuthOnStart(bool authOnStart)
	{
		mAuthOnStart = authOnStart;
	}
	
	public void ShowLeaderboards()
	{
		((PlayGamesPlatform)Social.Active).ShowLeaderboardUI("YOUR_LEADERBOARD_DOMINATION_ID");
	}
	
	private void ShowEndScreen (int winner)
	{
		PlayGamesPlatform.Instance.IncrementAchievement ("YOUR_ACHIEVEMENT_PLAYED_ID", 1, (bool success) => {});
		if ( ! turnmanager.local && turnmanager.turncounter > 20 )
		{
			Social.ReportProgress ("YOUR_ACHIEVEMENT_IT_TAKES_TWO_TO_TANGO_ID", 100, (bool success) => {});
		}
		int playedrounds = 0;
		// PlayedRounds counts finished matches. DismissEndScreen uses it to show the rating prompt
		// at exactly 7.
		if ( PlayerPrefs.HasKey("PlayedRounds") )
		{
			playedrounds = PlayerPrefs.GetInt("PlayedRounds");
			PlayerPrefs.SetInt("PlayedRounds",playedrounds+1);
		}
		else
		{
			PlayerPrefs.SetInt("PlayedRounds",1);
		}
		
		PlayerPrefs.Save();
		
		// The rankings button is available only after online matches.
		if ( turnmanager.local )
		{
			button_rankings.active = false;
		}
		else
		{
			button_rankings.active = true;
		}
		
		if ( ! ingame_menu_active )
		{
            ToggleInGameMenuVisibility();
            ingame_menu_ui.SendMessage("OnClick");
        }
		message_game_over.SetActive(true);
		UILabel label = (UILabel) winnerlabel.GetComponent("UILabel");
		if ( turnmanager.local )
		{
			Social.ReportProgress ("YOUR_ACHIEVEMENT_HEAD_TO_HEAD_ID", 100, (bool success) => {});
			if ( turnmanager.winner == 0 )
			{
				label.text = "Red player wins!";
			}
			if ( turnmanager.winner == 1 )
			{
				label.text = "Black player wins!";
			}
		}
		else
		{
			// Online results compare the winner with my_id. A win can report extra achievements:
			// one for a match that ended at turncounter 5, and one each for the challenged and
			// challenger flags, which are cleared so they count only once.
			if ( turnmanager.winner == turnmanager.my_id )
			{
				if ( ! turnmanager.local )
				{
					Social.ReportProgress ("YOUR_ACHIEVEMENT_VICTORY_ID", 100, (bool success) => {});
				}
				PlayGamesPlatform.Instance.IncrementAchievement ("YOUR_ACHIEVEMENT_WON_ID", 1, (bool success) => {});
				if ( ! turnmanager.local && turnmanager.turncounter == 5 )
				{
					Social.ReportProgress ("YOUR_ACHIEVEMENT_AGGRESSION_IS_THE_BEST_DEFENSE_ID", 100, (bool success) => {});
				}
				if ( ! turnmanager.local && challenged )
				{
					challenged = false;
					Social.ReportProgress ("YOUR_ACHIEVEMENT_CHALLENGE_ME_PLEASE_ID", 100, (bool success) => {});
				}
				if ( ! turnmanager.local && challenger )
				{
					challenger = false;
					Social.ReportProgress ("YOUR_ACHIEVEMENT_I_CHALLENGE_YOU_ID", 100, (bool success) => {});
				}
				label.text = "You win!";
			}
			else
			{
				if ( ! turnmanager.local )
				{
					Social.ReportProgress ("YOUR_ACHIEVEMENT_DEFEAT_ID", 100, (bool success) => {});
				}
				label.text = "You lost...";
			}
		}
	}
	
	public void DismissEndScreen()
	{
		if ( ingame_menu_active )
        {
            ingame_menu_ui.SendMessage("OnClick");
            ToggleInGameMenuVisibility();
        }
		message_game_over.SetActive(false);
		turnmanager.ResetGame();
		playing_game = false;
		game_started = false;
		// Rank fields and the rank label are cleared before online leaderboard scores are
		// requested again. SetTopRank then waits for both new values.
		topranking = -1;
		playerranking = -1;
		ranks_loaded = false;
		UILabel rank_label = (UILabel) label_toprank.GetComponent("UILabel");
		rank_label.text = string.Empty;
		if ( ! turnmanager.local )
		{
			if ( MultiPlayerManager.Instance != null )
			{
				MultiPlayerManager.Instance.CleanUp();
			}
			PlayGamesPlatform.Instance.RealTime.LeaveRoom();
			PlayGamesPlatform.Instance.LoadHighestLeaderboardScore("YOUR_LEADERBOARD_DOMINATION_ID",(bool success2) => {});
			PlayGamesPlatform.Instance.LoadCurrentPlayerLeaderboardScore("YOUR_LEADERBOARD_DOMINATION_ID",(bool success2) => {});
			StartCoroutine(SetTopRank());
		}
		Camera.main.transform.position = camPositions[0];
        ToggleMenuVisibility();
        ToggleMenu();
		if ( turnmanager.local )
		{
			graphic_mars.SendMessage("OnPress", true);
		}
		else
		{
			graphic_mars.SendMessage("OnClick", true);
		}
		
		// The rating prompt appears only when PlayedRounds is exactly 7 and SkipRate is absent.
		// All other cases run ShowInterstitial instead.
		if ( PlayerPrefs.HasKey("PlayedRounds") && ! PlayerPrefs.HasKey("SkipRate") )
		{
			int pcount = PlayerPrefs.GetInt("PlayedRounds");
			print ( "played " + pcount + " rounds" );
			if ( pcount == 7 )
			{
				ShowRateApp();
			}
			else
			{
				StartCoroutine("ShowInterstitial");
			}
		}
		else
		{
			StartCoroutine("ShowInterstitial");
		}
		
		
	}
	
	public void ToggleInGameMenuVisibility()
    {
        // Flips the overlay by its actual activeInHierarchy state and keeps ingame_menu_active
        // equal to it.
        if ( ! ingame_menu_ui.activeInHierarchy )
        {
            ingame_menu_ui.SetActive(true);
            ingame_menu_active = true;
        }
        else
        {
            ingame_menu_ui.SetActive(false);
            ingame_menu_active = false;
        }
    }
	
	public void PlayLocal()
	{
		SwitchToMain(true);
		graphic_mars.SendMessage("OnClick");
	}
	
	public void ShowCustomize()
	{
		if ( ! ingame_menu_active )
        {
            ToggleInGameMenuVisibility();
            ingame_menu_ui.SendMessage("OnClick");
        }
		screen_customize.SetActive(true);
	}
	
	public void ShowRateApp()
	{
		if ( ! ingame_menu_active )
        {
            ToggleInGameMenuVisibility();
            ingame_menu_ui.SendMessage("OnClick");
        }
		message_rateapp.SetActive(true);
	}
	
	public void ShowOptions()
	{
		if ( ! ingame_menu_active )
        {
            ToggleInGameMenuVisibility();
            ingame_menu_ui.SendMessage("OnClick");
        }
		screen_options.SetActive(true);
		// The toggles are set from key presence, matching how Start and the Toggle* methods read
		// these options.
		UIToggle shadows_toggle = toggle_shadows.GetComponent("UIToggle") as UIToggle;
		shadows_toggle.value = PlayerPrefs.HasKey("Shadows");
		UIToggle anisotropy_toggle = toggle_anisotropy.GetComponent("UIToggle") as UIToggle;
		anisotropy_toggle.value = PlayerPrefs.HasKey("Filtering");
	}
	
	public void ToggleShadows()
	{
		// Each option toggle flips the setting and its PlayerPrefs key together, so a key's
		// presence always matches the applied state for the next launch.
		if ( PlayerPrefs.HasKey("Shadows") )
		{
			light1.shadows = LightShadows.None;
			PlayerPrefs.DeleteKey("Shadows");
		}
		else
		{
			light1.shadows = LightShadows.Hard;
			PlayerPrefs.SetString("Shadows","true");
		}
		print("setpref");
		PlayerPrefs.Save();
	}
	
	public void ToggleAntialiasing()
	{
		if ( PlayerPrefs.HasKey("Antialiasing") )
		{
			QualitySettings.antiAliasing = 0;
			PlayerPrefs.DeleteKey("Antialiasing");
		}
		else
		{
			// 8 is the MSAA sample count.
			QualitySettings.antiAliasing = 8;
			PlayerPrefs.SetString("Antialiasing","true");
		}
		print("setpref");
		PlayerPrefs.Save();
	}
	
	public void ToggleFiltering()
	{
		if ( PlayerPrefs.HasKey("Filtering") )
		{
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
			PlayerPrefs.DeleteKey("Filtering");
		}
		else
		{
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;
			PlayerPrefs.SetString("Filtering","true");
		}
		print("setpref");
		PlayerPrefs.Save();
	}
	
	public void SetOpponentColors(Color main_col, Color accent_col)
	{
		// Player id 0 owns the red materials. The opponent's colours go to the other side's
		// materials, and this player's stored colours go to their own.
		if ( turnmanager.my_id == 0 )
		{
			foreach ( Material mat in blackmats )
			{
				mat.SetColor("_Color",main_col);
				mat.SetColor("_SpecColor2",accent_col);
			}
			foreach ( Material mat in redmats )
			{
				mat.SetColor("_Color",GetMainColor());
				mat.SetColor("_SpecColor2",GetAccentColor());
			}
		}
		else
		{
			foreach ( Material mat in redmats )
			{
				mat.SetColor("_Color",main_col);
				mat.SetColor("_SpecColor2",accent_col);
			}
			foreach ( Material mat in blackmats )
			{
				mat.SetColor("_Color",GetMainColor());
				mat.SetColor("_SpecColor2",GetAccentColor());
			}
		}
	}
	
	public void SetMainColor()
	{
		Color col = GetMainColor();
		// The slider that fired is identified by its tag. For example, RedSlider at 0.5 stores
		// MainRed = 0.5, sets col.r to 0.5 and applies the colour to both materials. The values
		// are saved to disk only when HideCustomize calls PlayerPrefs.Save.
		if ( UIProgressBar.current.gameObject.tag == "RedSlider" )
		{
			print("set red to" + UIProgressBar.current.value);
			// A value of 0.001 or less is not stored. The slider is set back to the stored
			// component (default 0.8) and nothing is applied.
			if ( UIProgressBar.current.value <= 0.001 )
			{
				UIProgressBar.current.value = PlayerPrefs.GetFloat("MainRed",0.8f);
				return;
			}
			PlayerPrefs.SetFloat("MainRed",UIProgressBar.current.value);
			col.r = UIProgressBar.current.value;
		}
		if ( UIProgressBar.current.gameObject.tag == "GreenSlider" )
		{
			print("set green to" + UIProgressBar.current.value);
			if ( UIProgressBar.current.value <= 0.001 )
			{
				UIProgressBar.current.value = PlayerPrefs.GetFloat("MainGreen",0.8f);
				return;
			}
			PlayerPrefs.SetFloat("MainGreen",UIProgressBar.current.value);
			col.g = UIProgressBar.current.value;
		}
		if ( UIProgressBar.current.gameObject.tag == "BlueSlider" )
		{
			print("set blue to" + UIProgressBar.current.value);
			if ( UIProgressBar.current.value <= 0.001 )
			{
				UIProgressBar.current.value = PlayerPrefs.GetFloat("MainBlue",0.8f);
				return;
			}
			PlayerPrefs.SetFloat("MainBlue",UIProgressBar.current.value);
			col.b = UIProgressBar.current.value;
		}
		mainmaterial.SetColor("_Color",col);
		towermaterial.SetColor("_Color",col);
	}
	
	public void SetMainVolume()
	{
		// A slider value of 0.001 or less is rejected and replaced by the stored volume (default
		// 1.0), so the master volume cannot be set to zero here.
		if ( UIProgressBar.current.value <= 0.001 )
		{
			UIProgressBar.current.value = PlayerPrefs.GetFloat("MainVolume",1.0f);
			return;
		}
		PlayerPrefs.SetFloat("MainVolume",UIProgressBar.current.value);
		AudioListener.volume = UIProgressBar.current.value;
	}
	
	public void SetMusicVolume()
	{
		// Same rule as SetMainVolume, with 0.5 as the default music volume.
		if ( UIProgressBar.current.value <= 0.001 )
		{
			UIProgressBar.current.value = PlayerPrefs.GetFloat("MusicVolume",0.5f);
			return;
		}
		PlayerPrefs.SetFloat("MusicVolume",UIProgressBar.current.value);
		AudioSource mplayer = musicplayer.GetComponent<AudioSource>();
		mplayer.volume = UIProgressBar.current.value;
	}
	
	public void SetMusicTrack()
	{
		AudioSource mplayer = musicplayer.GetComponent<AudioSource>();
		string mtrack = UIPopupList.current.value;
		// If the first popup callback carries a track other than the saved one, the popup is set
		// back to the saved track instead of switching. Later selections of a different track are
		// stored and played.
		if ( PlayerPrefs.HasKey("MusicTrack") )
		{
			if ( PlayerPrefs.GetString("MusicTrack") == mtrack )
			{
				print ( "here1" );
				tracklist_initialized = true;
				return;
			}
			else
			{
				print ( "here2" );
				if ( ! tracklist_initialized )
				{
					UIPopupList.current.value = PlayerPrefs.GetString("MusicTrack");
					tracklist_initialized = true;
					return;
				}
			}
		}
		print ( "here3" );
		tracklist_initialized = true;
		// Only one of the three fixed titles is stored and played. Any other selection changes
		// neither the preference nor the clip.
		if ( mtrack == "Tony Bullard - Don't hurt me Jan Hammer" )
		{
			PlayerPrefs.SetString("MusicTrack",mtrack);
			mplayer.clip = clip1;
			mplayer.Play();
		}
		if ( mtrack == "Kevin MacLeod - Basement Floor" )
		{
			PlayerPrefs.SetString("MusicTrack",mtrack);
			mplayer.clip = clip2;
			mplayer.Play();
		}
		if ( mtrack == "ParadoxicIll - Further On" )
		{
			PlayerPrefs.SetString("MusicTrack",mtrack);
			mplayer.clip = clip3;
			mplayer.Play();
		}
		PlayerPrefs.Save();
	}
	
	public void SetAccentColor()
	{
		Color col = GetAccentColor();
		if ( UIProgressBar.current.gameObject.tag == "RedSlider" )
		{
			print("set red to" + UIProgressBar.current.value);
			if ( UIProgressBar.current.value <= 0.001 )
			{
				UIProgressBar.current.value = PlayerPrefs.GetFloat("AccentRed",0.8f);
				return;
			}
			PlayerPrefs.SetFloat("AccentRed",UIProgressBar.current.value);
			col.r = UIProgressBar.current.value;
		}
		if ( UIProgressBar.current.gameObject.tag == "GreenSlider" )
		{
			print("set green to" + UIProgressBar.current.value);
			
			if ( UIProgressBar.current.value <= 0.001 )
			{
				UIProgressBar.current.value = PlayerPrefs.GetFloat("AccentGreen",0.8f);
				return;
			}
			PlayerPrefs.SetFloat("AccentGreen",UIProgressBar.current.value);
			
			
			
			col.g = UIProgressBar.current.value;
		}
		if ( UIProgressBar.current.gameObject.tag == "BlueSlider" )
		{
			print("set blue to" + UIProgressBar.current.value);
			if ( UIProgressBar.current.value <= 0.001 )
			{
				UIProgressBar.current.value = PlayerPrefs.GetFloat("AccentBlue",0.8f);
				return;
			}
			PlayerPrefs.SetFloat("AccentBlue",UIProgressBar.current.value);
			col.b = UIProgressBar.current.value;
		}
		mainmaterial.SetColor("_SpecColor2",col);
		towermaterial.SetColor("_SpecColor2",col);
	}
	
	
	
	public Color GetMainColor()
	{
		float mred = PlayerPrefs.GetFloat("MainRed",0.8f);
		float mgreen = PlayerPrefs.GetFloat("MainGreen",0.75f);
		float mblue = PlayerPrefs.GetFloat("MainBlue",0.0f);
		return new Color(mred,mgreen,mblue,1.0f);
	}
	
	public Color GetAccentColor()
	{
		float mred = PlayerPrefs.GetFloat("AccentRed",0.8f);
		float mgreen = PlayerPrefs.GetFloat("AccentGreen",0.75f);
		float mblue = PlayerPrefs.GetFloat("AccentBlue",0.0f);
		return new Color(mred,mgreen,mblue,1.0f);
	}
	
	public void HideCustomize()
	{
		if ( ingame_menu_active )
        {
            ingame_menu_ui.SendMessage("OnClick");
            ToggleInGameMenuVisibility();
        }
        
		screen_customize.SetActive(false);
		PlayerPrefs.Save();
	}
	
	public void DismissRateApp()
	{
		if ( ingame_menu_active )
        {
            ingame_menu_ui.SendMessage("OnClick");
            ToggleInGameMenuVisibility();
        }
		message_rateapp.SetActive(false);
		PlayerPrefs.SetString("SkipRate","true");
		PlayerPrefs.Save();
	}
	
	public void OpenRateApp()
	{
		if ( ingame_menu_active )
        {
            ingame_menu_ui.SendMessage("OnClick");
            ToggleInGameMenuVisibility();
        }
		message_rateapp.SetActive(false);
		PlayerPrefs.SetString("SkipRate","true");
		PlayerPrefs.Save();
		Application.OpenURL("market://details?id=com.example.OutpostCommand/");
	}
	
	
	public void HideOptions()
	{
		if ( ingame_menu_active )
        {
            ingame_menu_ui.SendMessage("OnClick");
            ToggleInGameMenuVisibility();
        }
        
		screen_options.SetActive(false);
		PlayerPrefs.Save();
	}
	
	public void StartQuickLocal()
	{
		if ( ! PlayerPrefs.HasKey("SkipTutorial") && ! PlayerPrefs.HasKey("SeenTutorial"))
		{
			ShowTutorialLocal();
			
			return;
		}
		graphic_mars.SendMessage("OnPress", true);
		// Local games clear both rank labels, since ranks come only from online play.
		turnmanager.local = true;
		UILabel red_number_label = (UILabel) red_number.GetComponent("UILabel");
		UILabel black_number_label = (UILabel) black_number.GetComponent("UILabel");
		red_number_label.text = string.Empty;
		black_number_label.text = string.Empty;
		StartGame();
	}
	
	public void DismissLoginFailed()
	{
		message_login_failed.SetActive(false);
		if ( ingame_menu_active )
        {
            ingame_menu_ui.SendMessage("OnClick");
            ToggleInGameMenuVisibility();
        }
	}
	
	/// <summary>
	/// A Unity Ads video is tried first. Otherwise an AdMob interstitial is loaded and polled every
	/// 0.1 s. Music pauses in both paths and comes back through resultCallback or HandleAdClosed,
	/// or when the interstitial fails to load.
	/// </summary>
	public IEnumerator ShowInterstitial()
    {
    	AudioSource mplayer = musicplayer.GetComponent<AudioSource>();
    	if (UnityEngine.Advertisements.Advertisement.isReady()) 
		{
    		mplayer.Pause();
	        UnityEngine.Advertisements.ShowOptions options = new UnityEngine.Advertisements.ShowOptions();
	        options.pause = false;
	        options.resultCallback = result => {
	            
	            mplayer.Play();
	            Debug.Log(result.ToString());
				
	        };
	        UnityEngine.Advertisements.Advertisement.Show(null, options);
	    } 
	    else 
	    {
	        	mplayer.Pause();
		        Debug.Log("Video Not Available");
		        GoogleMobileAds.Api.InterstitialAd interstitial =
		            new GoogleMobileAds.Api.InterstitialAd("YOUR_INTERSTITIAL_AD_UNIT_ID");
					
					interstitial.AdClosed += HandleAdClosed;
					bool failed = false;
					// The failure handler sets a local flag that the polling loop below reads. The
					// loop checks every 0.1 s until the ad loads or fails.
					interstitial.AdFailedToLoad += (sender, args) => failed = true;
					
		        AdRequest request =new AdRequest.Builder().Build();
		        interstitial.LoadAd(request);
		        print("trying to show ad");
		        while ( ! interstitial.IsLoaded() && ! failed )
				{
					yield return new WaitForSeconds(0.1f);
				}
				// On a load failure the ad is destroyed and the music resumes at once, because
				// AdClosed will never fire.
				if ( failed )
				{
					interstitial.Destroy();
					mplayer.Play();
					yield break;
				}
				print("showing ad");
				
		        interstitial.Show();
    	}
    	
    }
	
	 public void HandleAdClosed(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleAdLoaded event received.");
        ((GoogleMobileAds.Api.InterstitialAd) sender).Destroy();
        AudioSource mplayer = musicplayer.GetComponent<AudioSource>();
        mplayer.Play();
    }
    
	private void OnVideoFinished(bool ad_was_shown) 
	{
		Debug.Log("On Video Finished");
		AudioSource mplayer = musicplayer.GetComponent<AudioSource>();
        mplayer.Play();
	}


	public IEnumerator SetTopRank()
	{
		UILabel toprank = (UILabel) label_toprank.GetComponent("UILabel");
		topranking = -1;
		playerranking = -1;
		ranks_loaded = false;
		toprank.text = string.Empty;
		// Loops until the rank fields read from PlayGamesPlatform both differ from -1. For
		// example, a player rank of 12 and a top rank of 3 produce the label "12+3".
		while ( topranking == -1 || playerranking == -1 )
		{
			topranking = GooglePlayGames.PlayGamesPlatform.Instance.top_rank;
			playerranking = GooglePlayGames.PlayGamesPlatform.Instance.player_rank;
			yield return new WaitForSeconds(0.1f);
		}
		print ( "set ranks" );
		ranks_loaded = true;
		toprank.text = playerranking.ToString() + "+" + topranking.ToString();
	}
	
	public void PlayOnline()
	{
		// The callback handles both attempts. Success, debug or an existing sign-in moves to the
		// online screen and loads the leaderboard ranks. A first failure while mAuthOnStart is
		// true retries once with false. A second failure shows the login-failed dialog.
		mAuthCallback = (bool success) => {
			
			if ( success || debug || authenticated )
			{
				print("authenticated ASD");
				SwitchToMain(false);
				graphic_mars.SendMessage("OnClick");
				
				message_logging_in.SetActive(false);
				
				SetAuthOnStart(true);
				if ( ingame_menu_active )
				{
		        	ingame_menu_ui.SendMessage("OnClick");
		        	ToggleInGameMenuVisibility();
		        }
				authenticated = true;
				
				topranking = -1;
				playerranking = -1;
				ranks_loaded = false;
				PlayGamesPlatform.Instance.LoadHighestLeaderboardScore("YOUR_LEADERBOARD_DOMINATION_ID",(bool success2) => {
				});
				PlayGamesPlatform.Instance.LoadCurrentPlayerLeaderboardScore("YOUR_LEADERBOARD_DOMINATION_ID",(bool success2) => {
				});
				StartCoroutine(SetTopRank());
			}
			else
			{
				if ( mAuthOnStart == true )
				{	
					print("failed to silent");
					SetAuthOnStart(false);
					GooglePlayGames.PlayGamesPlatform.Activate();
					GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(mAuthCallback,false);
					
				} 
				else 
				{
					print("failed to manual");
					message_logging_in.SetActive(false);
					if ( ! ingame_menu_active )
			        {
			            ToggleInGameMenuVisibility();
			            ingame_menu_ui.SendMessage("OnClick");
			        }
					message_login_failed.SetActive(true);
				}
			}
		};
		// When already signed in, the leaderboard scores are requested again and SetTopRank starts
		// in the callback of the highest-score load, before the player goes straight to the online
		// screen.
		if ( ! authenticated )
		{
			if ( ! ingame_menu_active )
			{
	            ToggleInGameMenuVisibility();
	            ingame_menu_ui.SendMessage("OnClick");
	        }
			message_logging_in.SetActive(true);
			if ( mAuthOnStart == true )
			{
				GooglePlayGames.PlayGamesPlatform.Activate();
				GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
				GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(mAuthCallback,true);
			}
			else
			{
				GooglePlayGames.PlayGamesPlatform.Activate();
				GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
				GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(mAuthCallback,false);
			}
			
		}
		else
		{
			topranking = -1;
			playerranking = -1;
			ranks_loaded = false;
			PlayGamesPlatform.Instance.LoadHighestLeaderboardScore("YOUR_LEADERBOARD_DOMINATION_ID",(bool success2) => {
				StartCoroutine(SetTopRank());
			});
			PlayGamesPlatform.Instance.LoadCurrentPlayerLeaderboardScore("YOUR_LEADERBOARD_DOMINATION_ID",(bool success2) => {});
			SwitchToMain(false);
			graphic_mars.SendMessage("OnClick");
			
		}
	}
	
	public void StartQuickOnline()
	{
		// Like StartQuickLocal, this diverts to the tutorial first. Otherwise it switches to
		// online mode and asks MultiPlayerManager for a quick match, which Update then follows.
		if ( ! PlayerPrefs.HasKey("SkipTutorial") && ! PlayerPrefs.HasKey("SeenTutorial") )
		{
			print("showing tutorial");
			ShowTutorialOnline();
			return;
		}
		turnmanager.local = false;
		MultiPlayerManager.CreateQuickGame();
		game_started = true;
	}
	
	public void StartOnlineWithInvitation()
	{
		// Setting game_started lets Update follow the room created through the invitation screen.
		MultiPlayerManager.CreateWithInvitationScreen();
		game_started = true;
	}
	
	public void StartOnlineWithAcceptedInvitation()
	{
                // Setting game_started lets Update follow the room joined from the invitation
                // inbox.
                MultiPlayerManager.AcceptFromInbox();
                game_started = true;
	}
	
	
	public void GoBack()
	{
		
	}
	
	public void SetChallenged()
	{
		challenged = true;
	}
	
	public void SetChallenger()
	{
		challenger = true;
	}
	
	public void GoBackToStartFromLocal()
	{
		screen_intro.SendMessage("OnClick");
		screen_local.SendMessage("OnClick");
		graphic_mars.SendMessage("OnClick");
	}
	
	public void GoBackToStartFromOnline()
	{
		screen_intro.SendMessage("OnClick");
		screen_online.SendMessage("OnClick");
		graphic_mars.SendMessage("OnClick");
	}
	
	private void StartGame()
	{
		turnmanager.StartGame();
		playing_game = true;
		current_turn = turnmanager.current_player;
		if ( red_turn.GetComponent<TweenAlpha>().alpha < 0.5f ) // not pretty
		{
			red_turn.SendMessage("OnClick");
			black_turn.SendMessage("OnClick");
		}
		ToggleMenu();
	}
	
	private void ToggleMenu()
	{
		menu_active = ! menu_active;
		menu_ui.SendMessage("OnClick");
	}
	
	public void ToggleMenuVisibility()
	{
        // Deactivates the menu only when it is active, there is no winner and menu_active is
        // false. Every other case makes it active.
        if ( menu_ui.activeInHierarchy && turnmanager.winner == -1 && ! menu_active )
        {
            menu_ui.SetActive(false);
        }
        else
        {
            menu_ui.SetActive(true);
        }
    }
    
	private void SwitchToMain(bool local)
	{
		if ( local )
		{
            screen_intro.SendMessage("OnClick");
			screen_local.SendMessage("OnClick");
			turnmanager.local = true;
		}
		else
		{
            screen_intro.SendMessage("OnClick");
			screen_online.SendMessage("OnClick");
			turnmanager.local = false;
			
			// Online mode also calls InvitationManager.Instance.Setup, after which Update polls it
			// for invitations.
			InvitationManager.Instance.Setup();
		}
	}
}
