using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test launches the example host on a fresh PlayerPrefs file and plays it by its commands.
/// </summary>
public abstract class Game
{
	protected Player player;

	protected Game()
	{
		string prefs = Path.Combine(Path.GetTempPath(), "game-tests-playerprefs.txt");
		File.Delete(prefs);
		Environment.SetEnvironmentVariable("PLAYERPREFS", prefs);
		player = new Player();
	}

	// The app quits, which saves the PlayerPrefs, and a new launch finds them.
	protected void Relaunch()
	{
		PlayerPrefs.Save();
		player = new Player();
	}

	protected void Run(params string[] lines) { foreach (string line in lines) player.Run(line); }

	protected UIManager ui { get { return player.ui; } }
	protected TurnManager turns { get { return player.turns; } }
	protected FireTower fire { get { return player.fire; } }

	protected static string Text(GameObject label) { return label.GetComponent<UILabel>().text; }

	protected void StartLocal() { Run("ToggleTutorial", "PlayLocal", "StartQuickLocal", "wait 2"); }

	// Presses on the tower (selecting it), then presses it again and drags by (dx, dy) screen pixels.
	protected void Aim(string tower, float dx, float dy)
	{
		Vector3 at = Camera.main.WorldToScreenPoint(GameObject.Find(tower).transform.position);
		Run(Say("press", at.x, at.y), "release", Say("press", at.x, at.y), Say("drag", at.x + dx, at.y + dy));
	}

	protected static string Say(string command, float x, float y) { return FormattableString.Invariant($"{command} {x} {y}"); }

	// Fires as the release of an aim does, then lets the shot settle.
	protected void Shoot(int tower_id, float x, float z, float power)
	{
		fire.Fire(tower_id, new Vector3(x, 0, z), power);
		player.Wait(5);
	}
}
