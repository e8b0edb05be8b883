// Stand-in for the games service's platform (sign-in, leaderboard, achievements, invitations): not the real service; all in memory, driven by the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
	public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();
		public static bool DebugLogEnabled;
		public long top_rank = -1, player_rank = -1;
		public readonly RealTimeMultiplayerClient RealTime = new RealTimeMultiplayerClient();
		bool signed_in, refuse_sign_in;
		Dictionary<string, long> board = new Dictionary<string, long>();
		InvitationReceivedDelegate invitation_delegate;
		Invitation held;
		bool held_auto;
		int invitations_made;

		public static void Activate() { Social.Active = Instance; }

		internal static void Log(string line) { if (DebugLogEnabled) Debug.Log(line); }

		public void Authenticate(Action<bool> callback, bool silent)
		{
			if (!silent) signed_in = !refuse_sign_in;
			Log((silent ? "silent" : "interactive") + " sign-in: " + signed_in);
			callback(signed_in);
		}

		public void SignOut() { signed_in = false; }

		public void LoadHighestLeaderboardScore(string id, Action<bool> callback)
		{
			top_rank = board.Count > 0 ? board.Values.Max() : 0;
			callback(true);
		}

		public void LoadCurrentPlayerLeaderboardScore(string id, Action<bool> callback)
		{
			board.TryGetValue(RealTimeMultiplayerClient.Self.DisplayName, out player_rank);
			callback(true);
		}

		public void ShowLeaderboardUI(string id) { Host.Record("leaderboard shown: " + id); }

		public void IncrementAchievement(string id, int steps, Action<bool> callback) { Achievement(id + " +" + steps, callback); }

		public void ReportProgress(string id, double progress, Action<bool> callback) { Achievement(id + " " + progress.ToString(CultureInfo.InvariantCulture) + "%", callback); }

		void Achievement(string line, Action<bool> callback)
		{
			if (signed_in) Host.Record("achievement " + line);
			if (callback != null) callback(signed_in);
		}

		// An invitation that came before any delegate is handed to the first one registered.
		public void RegisterInvitationDelegate(InvitationReceivedDelegate d)
		{
			invitation_delegate = d;
			if (held != null) d(held, held_auto);
			held = null;
		}

		// Host: refuse (a person cancels) or allow interactive sign-in.
		public void RefuseSignIn(bool refuse) { refuse_sign_in = refuse; }

		// Host: put a score on the board for a player ("Me" is this player); the board keeps each player's best.
		public void PostScore(string player, long score)
		{
			long old;
			board[player] = board.TryGetValue(player, out old) ? Math.Max(old, score) : score;
		}

		// Host: an invitation from inviter arrives (auto_accept: the person opened it from its notification); returns its id.
		public string Invite(string inviter, bool auto_accept)
		{
			Invitation inv = new Invitation("inv" + ++invitations_made, new Participant(inviter, inviter));
			RealTime.invitations.Add(inv.InvitationId);
			Log("invitation " + inv.InvitationId + " from " + inviter);
			if (invitation_delegate != null) invitation_delegate(inv, auto_accept);
			else { held = inv; held_auto = auto_accept; }
			return inv.InvitationId;
		}

		// Host: forget everything (tests, a fresh launch).
		public static void Reset() { Instance = new PlayGamesPlatform(); DebugLogEnabled = false; }
	}
}
