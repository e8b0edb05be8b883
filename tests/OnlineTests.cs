/*
 * Drives online play end to end by passing scripted command strings to Run, then checking UI
 * state, turn state and the strings collected in Host.records. Match takes a fresh game from the
 * menu to a connected quick match. Win plays a fixed exchange that assumes this player is red, as
 * it is against id "z". Count checks exact entries in Host.records, so tests can require a message
 * to appear exactly once rather than merely be present. Most actions are followed by a "wait" step
 * before anything is asserted.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Online play on the games-service stand-in: this player's id is "me"; the host plays the opponent.
/// </summary>
public class OnlineTests : Game
{
	// Signs in, sets up a quick match and connects the opponent ("NAME ID").
	void Match(string opponent)
	{
		// The opponent string is appended to "connect", so Match("Alice a") issues "connect Alice
		// a", which shows Alice as the opponent's name with id a.
		Run("ToggleTutorial", "PlayOnline", "wait 0.5", "StartQuickOnline", "wait 0.5", "connect " + opponent, "wait 0.5");
	}

	// As red against id "z": three shots, the last cuts black's only tether; the opponent shoots once, then times out.
	void Win()
	{
		Shoot(0, 0.6f, 0.8f, 6);
		Run("recv T 1 6 0 0 -1", "wait 6");
		Shoot(3, 0, 1, 6);
		// A -1 in the second field is the timeout form of a turn message, the same form this
		// player sends when its own turn times out.
		Run("recv T 4 -1 0 0 0", "wait 1");
		Shoot(5, -1, 0, 6);
	}

	/// <summary>
	/// Counts exact equal entries, so a message sent twice gives 2 and fails the tests that expect
	/// 1.
	/// </summary>
	static int Count(string record) { return Host.records.Count(r => r == record); }

	/// <summary>
	/// The tests treat an alpha of 1 as a shown screen and 0 as a hidden one.
	/// </summary>
	static float Alpha(GameObject tweened) { return tweened.GetComponent<TweenAlpha>().alpha; }

	[Fact]
	public void SignInOpensOnlineMenuWithRanks()
	{
		Run("score Me 12", "score Bob 30", "PlayOnline", "wait 0.5");
		Assert.Equal(1, Alpha(ui.screen_online));
		Assert.False(ui.message_logging_in.activeSelf);
		// The label joins the two scores set above with '+', in the order they were set.
		Assert.Equal("12+30", Text(ui.label_toprank));
		Run("SignOut");
		// After signing out, turns.local is true again and the online screen has faded out.
		Assert.True(turns.local);
		Assert.Equal(0, Alpha(ui.screen_online));
	}

	[Fact]
	public void QuickMatchStartsWithNamesSidesRanksAndColours()
	{
		Run("score Me 12", "ToggleTutorial", "PlayOnline", "wait 0.5", "StartQuickOnline", "wait 0.5");
		Assert.True(ui.message_loadprogress.activeSelf);
		Assert.Equal(0.5f, ui.progressbar.GetComponent<UISlider>().value);
		Assert.Contains("banner shown YOUR_BANNER_AD_UNIT_ID", Host.records);
		// The R message carries the opponent's rank, then six colour parts: the first three become
		// red's _Color and the next three its _SpecColor2, each with alpha 1.
		Run("connect Alice a", "wait 0.5", "recv R 3 0.1 0.2 0.3 0.4 0.5 0.6", "wait 0.5");
		Assert.False(ui.message_loadprogress.activeSelf);
		Assert.Equal("Alice", Text(ui.red_name));
		Assert.Equal("Me", Text(ui.black_name));
		// Sides follow an ordinal comparison of ids: "a" sorts before "me", so Alice plays red and
		// this player gets id 1 and black.
		Assert.Equal(1, turns.my_id);
		Assert.Equal("Black", turns.my_color);
		// This player's own R message carries its score of 12 and must be sent exactly once.
		Assert.Equal(1, Count("sent: R 12 0.8 0.75 0 0.8 0.75 0"));
		Assert.Equal(3, turns.opponent_rank);
		Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 1), ui.redmats[0].GetColor("_Color"));
		Assert.Equal(new Color(0.4f, 0.5f, 0.6f, 1), ui.redmats[0].GetColor("_SpecColor2"));
		Assert.Equal(ui.GetMainColor(), ui.blackmats[0].GetColor("_Color"));
	}

	[Fact]
	public void TurnsAreSentOnceAndReceivedShotsFire()
	{
		Match("Alice a");
		Assert.Equal("It's opponent's move.", Text(ui.turnsentence));
		Run("recv T 0 5 0 0 1", "wait 6");
		Assert.Equal(new Vector3(0, 0, 89), GameObject.Find("3").transform.position);
		Assert.Equal(1, turns.current_player);
		Assert.Equal("It's your move.", Text(ui.turnsentence));
		Aim("1", 0, 300);
		Run("release", "wait 6");
		// One release sends exactly one turn message, and the turn then passes back to the
		// opponent.
		Assert.Equal(1, Count("sent: T 1 6 0 0 -1"));
		Assert.Equal(0, turns.current_player);
		Assert.Equal("It's opponent's move.", Text(ui.turnsentence));
	}

	[Fact]
	public void InvitationsPromptDeclineAcceptAndInbox()
	{
		Run("ToggleTutorial", "invite Bob", "PlayOnline", "wait 0.5");
		Assert.True(ui.message_incoming_invitation.activeSelf);
		Run("DeclineInv", "invite Cy", "wait 0.5", "AcceptInv", "wait 0.5", "connect Cy c", "wait 0.5");
		Assert.Contains("declined invitation inv1", Host.records);
		Assert.False(ui.message_incoming_invitation.activeSelf);
		Assert.Equal("Cy", Text(ui.red_name));
		// Shows a third way in: an invitation that has already been accepted, started without a
		// prompt.
		Run("DisconnectFromGame", "invite Di", "StartOnlineWithAcceptedInvitation", "wait 0.5", "connect Di d", "wait 0.5");
		Assert.Equal("Di", Text(ui.red_name));
	}

	[Fact]
	public void ErrorsShowAndDismissToTheMenu()
	{
		Run("ToggleTutorial", "PlayOnline", "wait 0.5", "StartQuickOnline", "wait 0.5", "fail", "wait 0.5");
		Assert.True(ui.message_error.activeSelf);
		Assert.Equal("Connection denied! Try again later?", Text(ui.errorlabel));
		Run("DismissError", "wait 0.5");
		Assert.False(ui.message_error.activeSelf);
		Assert.True(ui.menu_active);
		Run("StartQuickOnline", "wait 0.5", "connect Alice a", "wait 0.5", "leave", "wait 0.5");
		Assert.Equal("Game aborted.", Text(ui.errorlabel));
		// After the opponent leaves, object "0" no longer exists.
		Assert.Null(GameObject.Find("0"));
		// Aborting while loading means a later connect starts no game and leaves the menu shown.
		Run("DismissError", "StartQuickOnline", "wait 0.5", "AbortLoading", "wait 0.5", "connect Alice a", "wait 0.5");
		Assert.False(ui.message_loadprogress.activeSelf);
		Assert.False(turns.playing);
		Assert.True(ui.menu_active);
	}

	[Fact]
	public void OnlineWinReportsAchievementsAndReloadsRanks()
	{
		Run("ToggleTutorial", "PlayOnline", "wait 0.5", "SetChallenged", "SetChallenger", "StartOnlineWithInvitation", "wait 0.5", "connect Zed z", "wait 0.5");
		Win();
		Assert.Equal("You win!", Text(ui.winnerlabel));
		foreach (string a in new[] { "PLAYED_ID +1", "VICTORY_ID 100%", "WON_ID +1", "CHALLENGE_ME_PLEASE_ID 100%", "I_CHALLENGE_YOU_ID 100%" })
			Assert.Equal(1, Count("achievement YOUR_ACHIEVEMENT_" + a));
		// Both challenge flags set at the start are cleared once the game is won.
		Assert.False(ui.challenged || ui.challenger);
		Run("leave", "wait 0.5");
		// Winner 0 is red, which is this player here, since "me" sorts before "z".
		Assert.Equal(0, turns.winner);
		Assert.True(ui.message_game_over.activeSelf);
		Run("ShowLeaderboards", "score Me 7", "score Bob 9", "DismissEndScreen", "wait 0.5");
		Assert.Contains("leaderboard shown: YOUR_LEADERBOARD_DOMINATION_ID", Host.records);
		Assert.Equal("7+9", Text(ui.label_toprank));
	}

	// Rules that online play rests on.

	[Fact]
	public void LowestIdOrdinalPlaysRedAndOpponentColoursGoOnTheOtherSide()
	{
		Match("Zed Z");
		Assert.Equal(1, turns.my_id);
		// With "Z", 'Z' sorts before 'm', so this player is black. With "z", 'm' sorts first, so
		// this player is red and moves first.
		Run("DisconnectFromGame", "StartQuickOnline", "wait 0.5", "connect Zed z", "wait 0.5", "recv R 3 0.1 0.2 0.3 0.4 0.5 0.6", "wait 0.5");
		Assert.Equal(0, turns.my_id);
		Assert.Equal("Red", turns.my_color);
		Assert.Equal("Me", Text(ui.red_name));
		Assert.Equal("It's your move.", Text(ui.turnsentence));
		Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 1), ui.blackmats[0].GetColor("_Color"));
		Assert.Equal(ui.GetMainColor(), ui.redmats[0].GetColor("_Color"));
	}

	[Fact]
	public void TimeOutsWaitForTheOwnerAndSendMinusOneOnce()
	{
		Match("Alice a");
		// The first 46-second wait times out this player's turn and sends the -1 turn message
		// once.
		Run("recv T 0 5 0 0 1", "wait 6", "wait 46");
		Assert.Equal(1, Count("sent: T 0 -1 0 0 1"));
		Assert.Equal(0, turns.current_player);
		// Waiting again neither resends the message nor passes the turn; only the opponent's own
		// -1 message at the next step does.
		Run("wait 46");
		Assert.Equal(0, turns.current_player);
		Run("recv T 3 -1 0 0 0", "wait 1");
		Assert.Equal(1, turns.current_player);
		Assert.Null(GameObject.Find("4"));
	}

	[Fact]
	public void RefusedSignInFailsAndSignedInPlayerSkipsThePrompt()
	{
		Run("signin refuse", "PlayOnline", "wait 0.5");
		Assert.True(ui.message_login_failed.activeSelf);
		Assert.False(ui.message_logging_in.activeSelf);
		Assert.Equal(0, Alpha(ui.screen_online));
		Run("DismissLoginFailed", "signin allow", "PlayOnline", "wait 0.5");
		Assert.False(ui.message_login_failed.activeSelf);
		Assert.False(ui.ingame_menu_active);
		Assert.Equal(1, Alpha(ui.screen_online));
		// The player is already signed in, so refusing sign-in no longer matters and no logging-in
		// prompt appears, even before the wait.
		Run("GoBackToStartFromOnline", "signin refuse", "PlayOnline");
		Assert.False(ui.message_logging_in.activeSelf);
		Run("wait 0.5");
		Assert.Equal(1, Alpha(ui.screen_online));
		// No scores were set in this test, so both ranks show as 0.
		Assert.Equal("0+0", Text(ui.label_toprank));
	}

	[Fact]
	public void AutoAcceptedInvitationJoinsAndALossEndsCleanly()
	{
		// An auto-accepted invitation skips the prompt and goes straight to loading.
		Run("ToggleTutorial", "PlayOnline", "wait 0.5", "invite Bob auto", "wait 0.5");
		Assert.False(ui.message_incoming_invitation.activeSelf);
		Assert.True(ui.message_loadprogress.activeSelf);
		Run("connect Bob b", "wait 0.5", "recv T 0 6 0.6 0 0.8", "wait 6");
		Shoot(1, 0, -1, 6);
		Run("recv T 3 6 0 0 1", "wait 6", "wait 46", "recv T 5 6 -1 0 0", "wait 6", "leave", "wait 0.5");
		Assert.Equal("You lost...", Text(ui.winnerlabel));
		Assert.Equal(1, Count("achievement YOUR_ACHIEVEMENT_DEFEAT_ID 100%"));
		Assert.Equal(1, Count("sent: E"));
		Assert.False(ui.message_error.activeSelf);
		Assert.True(ui.message_game_over.activeSelf);
		// Winner 0 is red: opponent id "b" sorts before "me", so the opponent was red and won.
		Assert.Equal(0, turns.winner);
	}
}
