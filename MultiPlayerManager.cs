using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;

// The network layer: one room with one opponent, between TurnManager/UIManager and the games
// service. Messages are one line of UTF-8 text, floats in invariant culture:
// "R rank r g b r g b" (rank, main and accent colours), "T tower power x y z" (a turn; power -1
// is a time-out) and "E" (the game is over).
public class MultiPlayerManager : RealTimeMultiplayerListener
{
	public enum GameState { SettingUp, SetupFailed, Aborted, Finished, Playing };
	
	public static MultiPlayerManager Instance = null;
	
	public GameState State { get; private set; }
	public float RoomSetupProgress { get; private set; }
	public string red_name = "";
	public string black_name = "";
	
	public static void CreateQuickGame()
	{
		Instance = new MultiPlayerManager();
		PlayGamesPlatform.Instance.RealTime.CreateQuickGame(Instance);
	}
	
	public static void CreateWithInvitationScreen()
	{
		Instance = new MultiPlayerManager();
		PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(Instance);
	}
	
	public static void AcceptFromInbox()
	{
		Instance = new MultiPlayerManager();
		PlayGamesPlatform.Instance.RealTime.AcceptFromInbox(Instance);
	}
	
	public static void AcceptInvitation(string invitation_id)
	{
		Instance = new MultiPlayerManager();
		PlayGamesPlatform.Instance.RealTime.AcceptInvitation(invitation_id, Instance);
	}
	
	// Sends this side's turn once TurnManager asks for it; after the game is over, the end.
	public void UpdateSelf(float deltaT, int _)
	{
		TurnManager turnmanager = Manager().GetComponent<TurnManager>();
		if ( ! turnmanager.multi_end_turn || turnmanager.multi_turn_sent )
		{
			return;
		}
		if ( turnmanager.game_over )
		{
			Send("E");
			State = GameState.Finished;
		}
		else
		{
			Vector3 a = turnmanager.angle;
			// A turn that fired nothing timed out: power -1, whatever power was last set.
			float power = ( turnmanager.tower_fired ) ? turnmanager.power : -1f;
			Send(string.Format(CultureInfo.InvariantCulture, "T {0} {1} {2} {3} {4}", turnmanager.selected_tower_id, power, a.x, a.y, a.z));
		}
		turnmanager.multi_turn_sent = true;
		turnmanager.multi_end_turn = false;
	}
	
	public void CleanUp()
	{
		PlayGamesPlatform.Instance.RealTime.LeaveRoom();
		OnLeftRoom();
	}
	
	public void OnRoomSetupProgress(float fraction)
	{
		RoomSetupProgress = fraction;
	}
	
	public void OnRoomConnected(bool success)
	{
		if ( State != GameState.SettingUp )
		{
			return;
		}
		List<Participant> players = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
		if ( ! success || players.Count != 2 )
		{
			State = GameState.SetupFailed;
			return;
		}
		// The participant whose id sorts first plays red (id 0).
		players.Sort((x, y) => string.CompareOrdinal(x.ParticipantId, y.ParticipantId));
		GameObject manager = Manager();
		TurnManager turnmanager = manager.GetComponent<TurnManager>();
		UIManager ui = manager.GetComponent<UIManager>();
		turnmanager.local = false;
		turnmanager.my_id = ( players[0].ParticipantId == PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId ) ? 0 : 1;
		turnmanager.my_color = ( turnmanager.my_id == 0 ) ? "Red" : "Black";
		turnmanager.red_participant_id = players[0].ParticipantId;
		turnmanager.black_participant_id = players[1].ParticipantId;
		turnmanager.my_rank = (int) PlayGamesPlatform.Instance.player_rank;
		red_name = players[0].DisplayName;
		black_name = players[1].DisplayName;
		State = GameState.Playing;
		Color m = ui.GetMainColor();
		Color a = ui.GetAccentColor();
		Send(string.Format(CultureInfo.InvariantCulture, "R {0} {1} {2} {3} {4} {5} {6}", turnmanager.my_rank, m.r, m.g, m.b, a.r, a.g, a.b));
	}
	
	// Being told it left the room ends a game that hasn't ended.
	public void OnLeftRoom()
	{
		if ( State == GameState.SettingUp || State == GameState.Playing )
		{
			State = GameState.Finished;
		}
	}
	
	// The opponent leaving before the end aborts the game; after it, the game is simply finished.
	public void OnPeersDisconnected(string[] participant_ids)
	{
		if ( State == GameState.SettingUp || State == GameState.Playing )
		{
			State = Manager().GetComponent<TurnManager>().game_over ? GameState.Finished : GameState.Aborted;
		}
	}
	
	public void OnRealTimeMessageReceived(string sender_id, byte[] data)
	{
		string text = Encoding.UTF8.GetString(data);
		string[] p = text.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
		if ( State != GameState.Playing || p.Length == 0 )
		{
			return;
		}
		GameObject manager = Manager();
		TurnManager turnmanager = manager.GetComponent<TurnManager>();
		try
		{
			if ( p[0] == "R" && p.Length == 8 )
			{
				turnmanager.opponent_rank = int.Parse(p[1], CultureInfo.InvariantCulture);
				UIManager ui = manager.GetComponent<UIManager>();
				ui.SetRanks();
				ui.SetOpponentColors(new Color(F(p[2]), F(p[3]), F(p[4]), 1f), new Color(F(p[5]), F(p[6]), F(p[7]), 1f));
				return;
			}
			if ( p[0] == "T" && p.Length == 6 )
			{
				turnmanager.FireRemoteTower(int.Parse(p[1], CultureInfo.InvariantCulture), F(p[2]), new Vector3(F(p[3]), F(p[4]), F(p[5])));
				return;
			}
			if ( p[0] == "E" )
			{
				State = GameState.Finished;
				return;
			}
		}
		catch ( System.FormatException )
		{
		}
		catch ( System.OverflowException )
		{
		}
		Debug.Log("Unreadable message: " + text);
	}
	
	private static float F(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}
	
	private static GameObject Manager()
	{
		return GameObject.FindWithTag("Manager");
	}
	
	private void Send(string message)
	{
		PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, Encoding.UTF8.GetBytes(message));
	}
}
