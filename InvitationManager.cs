/*
 * Holds only the latest invitation and its auto-accept flag. Setup registers OnInvitationReceived
 * with the games service, and each delivery overwrites both values. DeclineInvitation declines any
 * held invitation, then Clear resets both.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;

// Keeps the last invitation the games service delivered, for UIManager to show, accept or decline.
public class InvitationManager
{
	public static InvitationManager Instance = new InvitationManager();
	
	public Invitation Invitation { get; private set; }
	public bool ShouldAutoAccept { get; private set; }
	
	public void Setup()
	{
		PlayGamesPlatform.Instance.RegisterInvitationDelegate(OnInvitationReceived);
	}
	
	private void OnInvitationReceived(Invitation invitation, bool should_auto_accept)
	{
		Invitation = invitation;
		ShouldAutoAccept = should_auto_accept;
	}
	
	public void Clear()
	{
		Invitation = null;
		ShouldAutoAccept = false;
	}
	
	public void DeclineInvitation()
	{
		if ( Invitation != null )
		{
			PlayGamesPlatform.Instance.RealTime.DeclineInvitation(Invitation.InvitationId);
		}
		// Runs even with no invitation held, so the auto-accept flag is reset too.
		Clear();
	}
}
