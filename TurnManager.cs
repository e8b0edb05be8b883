/*
 * Runs a two-player turn loop: StartGame spawns both main objects under dynamics_container,
 * randomises the ground and ambient light and starts play, then Update runs a 45-second turn clock
 * and keeps polling EndTurn. EndTurn hands the turn between player 0 (Red) and 1 (Black) after a
 * shot or a timeout, but only once can_end_turn has lasted from one poll to the next, so scripts
 * that clear it hold the turn open. GameEnd records a winner and halts turn passing, ResetGame
 * clears the scene, and the shake coroutines jolt the main camera through cam_beforeshake and
 * shaking, which Update also tidies.
 */
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class TurnManager : MonoBehaviour
{
	public int current_player = 0;
	public int turncounter = 0;
	public string current_tag = "Red";
	public GameObject red_tower_prefab;
	public GameObject black_tower_prefab;
	public GameObject tower_prefab;
	public GameObject gui;
	public bool tower_fired = false;
	public bool can_end_turn = false;
	public bool game_over = false;
	public string red_participant_id = "";
	public string black_participant_id = "";
	public string debuglog = "debug";
	public int winner = -1;
	public int my_id = -1;
	public int my_rank = -1;
	public int opponent_rank = -1;
	public string my_color = "";
	public bool multi_end_turn = false;
	public bool multi_turn_sent = false;
	public int selected_tower_id = 0;
	public float power = 0f;
	public float timeleft = 0f;
	public Vector3 angle;
	public FireTower firetowerscript;
	public bool local = true;
	public GameObject dynamics_container;
	private Vector3 cam_beforeshake = Vector3.zero;
	public bool shaking = false;
	/// <summary>
	/// Names of walls that hit something, pushed by Wall.OnTriggerStay; StartGame and ResetGame
	/// replace it with an empty Array.
	/// </summary>
	public Array kill_array;
	public int wallindex = 0;
	public GameObject black_label;
	public GameObject red_label;
	public GameObject ground;
	public Material groundmaterial;
	public GameObject red_main_prefab;
	public Vector3 red_start_pos;
	public GameObject black_main_prefab;
	public Vector3 black_start_pos;
	public bool ui_active = true;
	public object ambient;
	public float hueshift = 0f;
	public bool playing = false;
	public float deltaT = 0f;
	public virtual void Start()
	{
		// Captured once, so each StartGame shifts the original ambient colour instead of
		// compounding earlier shifts; it is stored boxed as object and cast back in StartGame.
		ambient = RenderSettings.ambientLight;
	}
	
	/// <summary>
	/// Mixes the three input channels with weights built from the cosine and sine of H degrees,
	/// scaled by V and S. With H = 0 and S = V = 1, VSU is 1 and VSW is 0, so ret.r works out to
	/// 1*r + 0*g + 0*b and the colour comes back essentially unchanged.
	/// </summary>
	public virtual Color TransformHSV( Color col , float H , float S , float V )
	{
		float VSU = (V * S) * Mathf.Cos(((H * Mathf.PI) / 180f));
		float VSW = (V * S) * Mathf.Sin(((H * Mathf.PI) / 180f));
		Color ret = new Color();
		ret.r = (((((0.299f * V) + (0.701f * VSU)) + (0.168f * VSW)) * col.r) + ((((0.587f * V) - (0.587f * VSU)) + (0.33f * VSW)) * col.g)) + ((((0.114f * V) - (0.114f * VSU)) - (0.497f * VSW)) * col.b);
		ret.g = (((((0.299f * V) - (0.299f * VSU)) - (0.328f * VSW)) * col.r) + ((((0.587f * V) + (0.413f * VSU)) + (0.035f * VSW)) * col.g)) + ((((0.114f * V) - (0.114f * VSU)) + (0.292f * VSW)) * col.b);
		ret.b = (((((0.299f * V) - (0.3f * VSU)) + (1.25f * VSW)) * col.r) + ((((0.587f * V) - (0.588f * VSU)) - (1.05f * VSW)) * col.g)) + ((((0.114f * V) + (0.886f * VSU)) - (0.203f * VSW)) * col.b);
		return ret;
	}
	
	public virtual void StartGame()
	{
		GameObject red_main = (GameObject) Object.Instantiate( red_main_prefab , red_start_pos , Quaternion.identity );
		red_main.transform.parent = dynamics_container.transform;
		red_main.name = "0";
		GameObject black_main = (GameObject) Object.Instantiate( black_main_prefab , black_start_pos , Quaternion.identity );
		black_main.transform.parent = dynamics_container.transform;
		black_main.name = "1";
		tower_fired = false;
		kill_array = new Array();
		wallindex = 16000;
		Vector3 ground_position = ground.transform.position;
		ground_position.x = (Random.value * 2f - 1f) * 20f;
		ground_position.z = 100f + (Random.value * 2f - 1f) * 20f;
		ground.transform.position = ground_position;
		groundmaterial.SetFloat("_Factor", Random.Range(0.03f, 0.35f));
		groundmaterial.SetFloat("_Factor2", Random.Range(0.08f, 0.45f));
		// Rotates the captured ambient hue by 0 to 180 degrees, scales saturation by 0.8 to 1.5
		// and value by 0.8 to 1.2.
		RenderSettings.ambientLight = TransformHSV((Color) ambient, Random.value * 180f, Random.Range(0.8f, 1.5f), Random.Range(0.8f, 1.2f));
		multi_turn_sent = false;
		turncounter = 0;
		current_player = 0;
		current_tag = "Red";
		tower_prefab = red_tower_prefab;
		firetowerscript = (FireTower) gameObject.GetComponent(typeof(FireTower));
		firetowerscript.towers_created = 2;
		firetowerscript.tower_marker.transform.position = new Vector3(100f, 100f, 100f);
		timeleft = 45f;
		StartCoroutine( "InitialShake" );
		playing = true;
	}
	
	/// <summary>
	/// Tiny shake 1.66 s after start, then a small one about 0.33 s later; ShakeCam skips either if
	/// a shake is still running.
	/// </summary>
	public virtual IEnumerator InitialShake()
	{
		yield return new WaitForSeconds(1.66f);
		ShakeCam(-1);
		yield return new WaitForSeconds(0.33f);
		ShakeCam(0);
	}

	public virtual void Update()
	{
		// Keeps the shake fields consistent: with shaking off the saved position is cleared, and a
		// cleared position forces shaking off.
		if (!shaking)
		{
			cam_beforeshake = Vector3.zero;
		}
		if (cam_beforeshake == Vector3.zero)
		{
			shaking = false;
		}
		if (timeleft > 0f)
		{
			timeleft = timeleft - Time.deltaTime;
		}
		else
		{
			// Once the clock runs out, power is set to -1, the same value FireRemoteTower treats
			// as no shot.
			power = -1f;
		}
		// Non-local play polls EndTurn every frame; local play only after deltaT passes 0.1 s,
		// which spaces out EndTurn's two-poll handshake.
		if (playing && !local)
		{
			EndTurn();
		}
		else if (playing && deltaT > 0.1f)
		{
			EndTurn();
			deltaT = 0f;
		}
		deltaT = deltaT + Time.deltaTime;
	}
	
	/// <summary>
	/// Applies the opponent's shot; a power of -1 skips firing but still marks the tower as fired,
	/// so the turn can pass.
	/// </summary>
	public virtual void FireRemoteTower( int tower_id , float power , Vector3 angle )
	{
		if (power != -1f)
		{
			firetowerscript.Fire(tower_id, angle, power);
		}
		tower_fired = true;
	}

	/// <summary>
	/// Polled from Update. A call that passes the early returns while can_end_turn is false only
	/// arms the flag; the next poll switches turns if nothing, such as a falling or dying wall,
	/// cleared it meanwhile. Once tower_fired is set locally, the first poll arms the flag and the
	/// one about 0.1 s later hands the turn over.
	/// </summary>
	public virtual void EndTurn()
	{
		if (game_over)
		{
			tower_fired = true;
			return;
		}
		// With no shot yet, non-local play waits while time remains and, on the opponent's turn,
		// until FireRemoteTower reports the shot.
		if (!local)
		{
			if (!tower_fired)
			{
				if (timeleft > 0f || current_player != my_id)
				{
					return;
				}
			}
		}
		else
		{
			if (!tower_fired && timeleft > 0f)
			{
				return;
			}
		}
		// When this side's own turn ends in non-local play, it is flagged once for sending and
		// can_end_turn is disarmed, restarting the handshake.
		if (current_player == my_id)
		{
			if (tower_fired || timeleft <= 0)
			{
				if (!local)
				{
					if (!multi_turn_sent)
					{
						multi_end_turn = true;
						if (!multi_turn_sent)
						{
							can_end_turn = false;
						}
					}
				}
			}
		}
		// A local timeout arms the flag directly, so the turn passes on this same call.
		if (timeleft <= 0f && local)
		{
			can_end_turn = true;
		}
		if (!can_end_turn)
		{
			can_end_turn = true;
			return;
		}
		turncounter = turncounter + 1;
		tower_fired = false;
		can_end_turn = false;
		timeleft = 45f;
		firetowerscript.Reset();
		if (current_player == 0)
		{
			current_player = 1;
			current_tag = "Black";
			tower_prefab = black_tower_prefab;
		}
		else
		{
			current_player = 0;
			current_tag = "Red";
			tower_prefab = red_tower_prefab;
		}
		if (multi_turn_sent)
		{
			multi_turn_sent = false;
		}
		if (local)
		{
			timeleft = 45f;
		}
	}
	
	/// <summary>
	/// After one second the defeated player's opponent becomes winner; any other argument leaves
	/// winner unchanged. Once game_over is set, EndTurn returns at once, so the flip below is the
	/// last.
	/// </summary>
	public virtual IEnumerator GameEnd( int player_defeated )
	{
		print("wasd");
		yield return new WaitForSeconds(1f);
		if (player_defeated == 0)
		{
			winner = 1;
		}
		if (player_defeated == 1)
		{
			winner = 0;
		}
		game_over = true;
		if (current_player == my_id && !local)
		{
			if (!multi_turn_sent)
			{
				multi_end_turn = true;
			}
		}
		if (current_player == 0)
		{
			current_player = 1;
			current_tag = "Black";
			tower_prefab = black_tower_prefab;
		}
		else
		{
			current_player = 0;
			current_tag = "Red";
			tower_prefab = red_tower_prefab;
		}
		if (multi_turn_sent)
		{
			multi_turn_sent = false;
		}
		yield break;
	}
	
	/// <summary>
	/// Destroys everything parented under dynamics_container, including both main objects from
	/// StartGame, and stops Update's polling; current_player is set again by StartGame.
	/// </summary>
	public virtual void ResetGame()
	{
		winner = -1;
		game_over = false;
		multi_end_turn = false;
		turncounter = 0;
		multi_turn_sent = false;
		kill_array = new Array();
		wallindex = 16000;
		foreach ( Transform child in dynamics_container.transform )
		{
			Object.Destroy(child.gameObject);
		}
		playing = false;
		deltaT = 0f;
	}
	
	/// <summary>
	/// -1 is tiny, 0 small and 1 medium; any other value, or a shake already running, does nothing.
	/// </summary>
	public virtual void ShakeCam( int type  )
	{
		if (type == -1)
		{
			if (!shaking)
			{
				StartCoroutine( "ShakeTiny" );
			}
		}
		if (type == 0)
		{
			if (!shaking)
			{
				StartCoroutine( "ShakeSmall" );
			}
		}
		if (type == 1)
		{
			if (!shaking)
			{
				StartCoroutine( "ShakeMedium" );
			}
		}
	}
	
	/// <summary>
	/// Pushes the camera 0.1 back along z, then eases it home over 0.1 s: the Lerp factor timer *
	/// 10 runs from 0 toward 1, and the final assignment snaps it exactly back.
	/// </summary>
	public virtual IEnumerator ShakeTiny()
	{
		float timer = 0;
		shaking = true;
		cam_beforeshake = Camera.main.transform.position;
		Camera.main.transform.position = Camera.main.transform.position - new Vector3(0, 0, 0.1f);
		while (timer < 0.1f)
		{
			Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, cam_beforeshake, timer * 10f);
			timer += Time.deltaTime;
			yield return null;
		}
		Camera.main.transform.position = cam_beforeshake;
		cam_beforeshake = Vector3.zero;
		shaking = false;
		yield break;
	}
	
	public virtual IEnumerator ShakeSmall()
	{
		float timer = 0;
		shaking = true;
		cam_beforeshake = Camera.main.transform.position;
		Camera.main.transform.position = Camera.main.transform.position + Random.insideUnitSphere * 0.3f;
		while (timer < 0.1f)
		{
			Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, cam_beforeshake, timer * 10f);
			timer += Time.deltaTime;
			yield return null;
		}
		Camera.main.transform.position = cam_beforeshake;
		cam_beforeshake = Vector3.zero;
		shaking = false;
		yield break;
	}
	
	public virtual IEnumerator ShakeMedium()
	{
		float timer = 0;
		shaking = true;
		cam_beforeshake = Camera.main.transform.position;
		Camera.main.transform.position = Camera.main.transform.position + Random.insideUnitSphere * 0.6f;
		while (timer < 0.1f)
		{
			Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, cam_beforeshake, timer * 10f);
			timer += Time.deltaTime;
			yield return null;
		}
		Camera.main.transform.position = cam_beforeshake;
		cam_beforeshake = Vector3.zero;
		shaking = false;
		yield break;
	}
	public virtual void Main()
	{
		
	}
}
