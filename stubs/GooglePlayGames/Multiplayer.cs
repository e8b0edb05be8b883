// Stand-in for the games service's real-time rooms: not the real service; one room at a time, for one opponent whom the host connects and plays.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Participant
	{
		public readonly string ParticipantId, DisplayName;
		public Participant(string id, string name) { ParticipantId = id; DisplayName = name; }
	}

	public class Invitation
	{
		public readonly string InvitationId;
		public readonly Participant Inviter;
		public Invitation(string id, Participant inviter) { InvitationId = id; Inviter = inviter; }
	}

	public interface RealTimeMultiplayerListener
	{
		void OnRoomSetupProgress(float fraction);
		void OnRoomConnected(bool success);
		void OnLeftRoom();
		void OnPeersDisconnected(string[] participantIds);
		void OnRealTimeMessageReceived(string senderId, byte[] data);
	}

	public class RealTimeMultiplayerClient
	{
		public static readonly Participant Self = new Participant("me", "Me");
		internal List<string> invitations = new List<string>(); // pending invitation ids
		RealTimeMultiplayerListener listener; // the room's; null when there is no room
		Participant opponent; // set while the opponent is in the room
		bool waiting; // the room waits for its opponent

		void Open(RealTimeMultiplayerListener l, string how)
		{
			LeaveRoom();
			listener = l;
			waiting = true;
			PlayGamesPlatform.Log("room set up: " + how);
			l.OnRoomSetupProgress(0.5f); // one of two participants in
		}

		public void CreateQuickGame(RealTimeMultiplayerListener l) { Open(l, "quick game"); }

		public void CreateWithInvitationScreen(RealTimeMultiplayerListener l) { Open(l, "invitation sent"); }

		// Takes the oldest pending invitation; with none, the room fails.
		public void AcceptFromInbox(RealTimeMultiplayerListener l)
		{
			AcceptInvitation(invitations.Count > 0 ? invitations[0] : null, l);
		}

		public void AcceptInvitation(string id, RealTimeMultiplayerListener l)
		{
			if (id != null && invitations.Remove(id)) { Open(l, "accepted " + id); return; }
			LeaveRoom();
			l.OnRoomConnected(false);
		}

		public void DeclineInvitation(string id)
		{
			invitations.Remove(id);
			Host.Record("declined invitation " + id);
		}

		public void SendMessageToAll(bool reliable, byte[] data)
		{
			if (opponent != null) Host.Record("sent: " + Encoding.UTF8.GetString(data));
		}

		public void LeaveRoom()
		{
			RealTimeMultiplayerListener l = listener;
			listener = null;
			opponent = null;
			waiting = false;
			if (l != null) l.OnLeftRoom();
		}

		public Participant GetSelf() { return Self; }

		public List<Participant> GetConnectedParticipants()
		{
			List<Participant> all = new List<Participant>();
			if (opponent != null) { all.Add(Self); all.Add(opponent); }
			return all;
		}

		// Host: the waiting room connects with this opponent; false if no room waits (or the id is this player's).
		public bool Connect(string name, string id)
		{
			if (!waiting || id == Self.ParticipantId) return false;
			waiting = false;
			opponent = new Participant(id, name);
			listener.OnRoomSetupProgress(1f);
			listener.OnRoomConnected(true);
			return true;
		}

		// Host: the waiting room fails to connect; false if no room waits.
		public bool FailRoom()
		{
			if (!waiting) return false;
			RealTimeMultiplayerListener l = listener;
			listener = null;
			waiting = false;
			l.OnRoomConnected(false);
			return true;
		}

		// Host: the opponent sends this text; false if no opponent is in the room.
		public bool Deliver(string text)
		{
			if (opponent == null) return false;
			listener.OnRealTimeMessageReceived(opponent.ParticipantId, Encoding.UTF8.GetBytes(text));
			return true;
		}

		// Host: the opponent leaves the room; false if no opponent is in it.
		public bool OpponentLeaves()
		{
			if (opponent == null) return false;
			string id = opponent.ParticipantId;
			opponent = null;
			listener.OnPeersDisconnected(new string[] { id });
			return true;
		}
	}
}
