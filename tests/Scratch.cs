using System;
using System.IO;
using UnityEngine;
using Xunit;

public class Scratch : Game
{
	void Dump(string tag)
	{
		var old = Console.Out;
		var w = new StringWriter();
		Console.SetOut(w);
		player.Show();
		Console.SetOut(old);
		File.AppendAllText("/tmp/scratch.txt", "== " + tag + "\n" + w.ToString());
	}

	[Fact]
	public void Win()
	{
		File.Delete("/tmp/scratch.txt");
		Run("ToggleTutorial", "PlayOnline", "wait 0.5", "StartQuickOnline", "wait 0.5", "connect Zed z", "wait 0.5");
		Shoot(0, 0.6f, 0.8f, 6);
		Run("recv T 1 6 0 0 -1", "wait 6");
		Dump("t2");
		Shoot(3, 0, 1, 6);
		Run("recv T 4 -1 0 0 0", "wait 1");
		Dump("t4");
		Shoot(5, -1, 0, 6);
		Dump("after");
		Run("leave", "wait 0.5");
		Dump("leave");
		Run("ShowLeaderboards", "score Me 7", "score Bob 9", "DismissEndScreen", "wait 0.5");
		Dump("dismiss");
	}
}
