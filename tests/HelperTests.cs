/*
 * Checks small helper behaviours in the example scene through the Game base class. The behaviours
 * are a timed smoke effect that switches off and is parented back under the manager, a shrinking
 * smoke puff, the spinning tower tops, a screenshot file, the resolution text and a tower sound
 * that restarts after a wait.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class HelperTests : Game
{
	[Fact]
	public void ATimedObjectIsPooledAfterItsTimeOutEachTimeItIsEnabled()
	{
		GameObject effect = GameObject.Find("fx_smoke");
		// The effect is still on at 1.9 seconds and off by 2.1, so its time-out falls between
		// them; toggling it on again must restart that timer.
		Run("wait 1.9");
		Assert.True(effect.activeSelf);
		Run("wait 0.2");
		Assert.False(effect.activeSelf);
		Assert.Same(player.manager.transform, effect.transform.parent);
		Run("toggle fx_smoke", "wait 2.1");
		Assert.False(effect.activeSelf);
	}

	[Fact]
	public void ScaleDownShrinksWhileTheEmissionFallsAndEnablingRestoresTheScale()
	{
		Transform puff = GameObject.Find("fx_smoke_puff").transform;
		Run("wait 0.5");
		Assert.Equal(0.75f, puff.localScale.x, 1);
		Assert.Equal(5f, puff.parent.gameObject.particleSystem.emissionRate, 0);
		Run("wait 1.6", "toggle fx_smoke", "wait 0.5");
		Assert.Equal(0.75f, puff.localScale.x, 1);
	}

	[Fact]
	public void TopsSpinAndTheSelectedTowersTopRisesWithThePower()
	{
		Run("ToggleTutorial", "PlayLocal", "StartQuickLocal", "wait 1");
		Transform wind = GameObject.Find("0").GetComponent<MainTower>().wind.transform;
		float turned = wind.localEulerAngles.z;
		Aim("0", 0, -300);
		Assert.NotEqual(turned, wind.localEulerAngles.z);
		Transform top = GameObject.Find("0").GetComponent<Tower>().spinning_top.transform;
		Assert.True(top.GetComponent<RotateTop>().selected);
		Assert.True(top.localPosition.y > -0.2f + 0.15f * 0.9f);
		Assert.True(top.localScale.x > 0.7f);
	}

	[Fact]
	public void EnablingTheScreenTakerSavesADoubleSizeScreenshot()
	{
		File.Delete("Screenshot.png");
		Run("toggle screenshot");
		byte[] png = File.ReadAllBytes("Screenshot.png");
		// Bytes 16 to 23 of a PNG file hold its width and height as big-endian integers from the
		// IHDR header.
		Assert.Equal(new byte[] { 0, 0, 8, 112, 0, 0, 15, 0 }, png[16..24]);
	}

	[Fact]
	public void TheResolutionTextShowsTheScreenWidth()
	{
		Assert.Equal("1080", GameObject.Find("resolution").GetComponent<GUIText>().text);
	}

	[Fact]
	public void AMainTowerPlaysItsSoundAfterItsWait()
	{
		Run("ToggleTutorial", "PlayLocal", "StartQuickLocal", "wait 0.9");
		AudioSource sound = GameObject.Find("1").GetComponent<AudioSource>();
		// At 0.9 seconds the clip has played past 0.8, and 0.2 seconds later its time is back
		// under 0.2, so it started over in between.
		Assert.True(sound.time > 0.8f);
		Run("wait 0.2");
		Assert.True(sound.time < 0.2f);
	}
}
