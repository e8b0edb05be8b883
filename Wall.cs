/*
 * Controls one segment of a tower's wall chain, linked to its neighbours through previous_sibling
 * and next_sibling, with parent as the owning tower. Fall fetches the manager that the other
 * methods use and slides the segment to rest_position, and Update gives it its settled RedWall or
 * BlackWall tag two turns after turn_created. OnTriggerStay reads the tag pair of each contact to
 * decide whether the segment dies, logging its name in the manager's kill_array, and Kill and
 * DisableInFlight then spread along the chain in both directions. A falling or dying segment keeps
 * clearing the manager's can_end_turn, which delays the turn change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Wall : MonoBehaviour
{
	public GameObject start_parent;
	public GameObject parent;
	public GameObject previous_sibling;
	public GameObject next_sibling;
	public Vector3 rest_position;
	public int owner = 0;
	public int turn_created = 0;
	/// <summary>
	/// One-shot flag: Update starts Kill(true) and clears it.
	/// </summary>
	public bool manual_kill = false;
	/// <summary>
	/// Set once this segment has been disabled, so Kill and DisableInFlight spread along the chain
	/// only the first time.
	/// </summary>
	public bool disabled_a = false;
	public Material static_mat;
	public Material normal_mat;
	public GameObject graphics;
	public GameObject emitter;
	private Vector3 initial_position;
	private TurnManager manager;
	public bool alive = true;
	/// <summary>
	/// Marks the chain's first segment, which survives an unforced Kill as a stub.
	/// </summary>
	public bool firstchild = false;
	private GameObject ps_land;
	private GameObject ps_kill;
	private GameObject ps_kill_smoke;
	private GameObject ps_kill_black;
	private GameObject ps_kill_debris;
	private GameObject ps_dead_smoke;
	private bool kill_particle_fired = false;
	private ObjectPool pool;
	public AudioClip popsound;
	public AudioClip landsound;
	public AudioClip killsound;
	public virtual void Start()
	{
		ps_land = GameObject.Find("ps_wall_land");
		ps_kill = GameObject.Find("ps_wall_kill");
		ps_kill_smoke = GameObject.Find("ps_wall_kill_smoke");
		ps_kill_black = GameObject.Find("ps_wall_kill_black");
		ps_kill_debris = GameObject.Find("ps_wall_kill_debris");
		ps_dead_smoke = GameObject.Find("ps_wall_dead_smoke");
		audio.clip = popsound;
		audio.Play();
		// The first segment points back at itself and the last forward at the tower, so both ends
		// of the chain have neighbours.
		if (!previous_sibling)
		{
			previous_sibling = gameObject;
			firstchild = true;
		}
		if (!next_sibling)
		{
			next_sibling = parent;
		}
	}
	
	public virtual void Update()
	{
		if (manual_kill)
		{
			StartCoroutine( "Kill", true );
			manual_kill = false;
		}
		// When turncounter equals turn_created + 2, for example created on turn 3 and settled on
		// turn 5, a segment not yet disabled takes its owner's settled tag and normal material and
		// stops its emitter, re-applied every frame of that turn.
		if (manager.turncounter == turn_created + 2f)
		{
			if (!disabled_a)
			{
				if (owner == 0)
				{
					gameObject.tag = "RedWall";
				}
				if (owner == 1)
				{
					gameObject.tag = "BlackWall";
				}
				graphics.renderer.material = normal_mat;
				emitter.particleSystem.Stop();
			}
		}
	}
	
	public virtual IEnumerator Fall()
	{
		// manager is assigned only here, so Fall must have started before Update, OnTriggerStay or
		// Kill touch it.
		manager = (TurnManager) GameObject.FindWithTag("Manager").GetComponent( typeof(TurnManager) );
		initial_position = transform.position;
		float t = 0f;
		if (alive)
		{
			// t grows by frame time, so a living segment reaches rest_position after about one
			// second, clearing can_end_turn every frame to hold the turn open.
			while (t < 1f)
			{
				if (alive)
				{
					manager.can_end_turn = false;
					transform.position = Vector3.Lerp(initial_position, rest_position, t);
					t += Time.deltaTime;
				}
				yield return null;
			}
		}
		if (alive)
		{
			ps_land.transform.position = rest_position;
			ps_land.particleSystem.Emit(1);
			audio.clip = landsound;
			audio.Play();
		}
		else
		{
			yield break;
		}
		if (parent == null || start_parent == null)
		{
			yield break;
		}
		if (parent == null)
		{
			parent = gameObject;
		}
		if (next_sibling == null)
		{
			next_sibling = gameObject;
		}
		if (previous_sibling == null)
		{
			previous_sibling = next_sibling;
		}
		// Only the last segment, whose next neighbour is the tower, is trimmed. Example: 1.0 from
		// the previous segment and 0.95 from the tower's final_target give factor (1.0 - 0.3) -
		// (0.95 - 0.45) = 0.2, moving it back 0.09 along its forward axis and setting scale.z to
		// 0.7.
		if (gameObject && next_sibling == parent && previous_sibling && parent)
		{
			float factor = Vector3.Distance(previous_sibling.transform.position, transform.position) - 0.3f - (Vector3.Distance(((Tower)parent.GetComponent(typeof(Tower))).final_target, transform.position) - 0.45f);
			transform.position = transform.position - transform.forward * factor * 0.45f;
			Vector3 scale = transform.localScale;
			scale.z = 1f - factor * 1.5f;
			transform.localScale = scale;
		}
	}
	
	/// <summary>
	/// Dead segments keep their material; living ones switch to static_mat and start emitting.
	/// </summary>
	public virtual void Harden()
	{
		if (alive)
		{
			graphics.renderer.material = static_mat;
			emitter.particleSystem.Play();
		}
	}
	
	public virtual void OnTriggerStay( Collider other  )
	{
		if (parent == null)
		{
			parent = gameObject;
		}
		// && binds tighter than ||, so a red segment tagged RedWallStatic or a black one tagged
		// BlackWallStatic skips every check.
		if (gameObject.tag != "RedWallStatic" && owner == 0 || gameObject.tag != "BlackWallStatic" && owner == 1)
		{
			// A wall ignores its own chain neighbours and its tower. Stubs and dying walls check
			// nothing.
			if (gameObject.tag != "RedStub" && gameObject.tag != "BlackStub" && gameObject.tag != "Disabled" && other.transform.gameObject != previous_sibling && other.transform.gameObject != next_sibling && other.transform.gameObject != start_parent && other.transform.gameObject != parent)
			{
				// Outcomes by tag pair: any static wall kills this segment; a flying wall dies on
				// a settled wall or stub of its own colour and on a Red or Black tower; a settled
				// wall dies when the other colour's flying wall touches it; flying towers past 0.2
				// on their timer are sent KillFromTower. Each kill pushes this segment's name to
				// kill_array.
				string other_tag = other.gameObject.tag;
				if (other_tag == "RedWallStatic")
				{
					// StartCoroutine runs Kill up to its first yield at once, leaving this segment
					// tagged Disabled, so later contacts in the same overlap skip it.
					StartCoroutine( "Kill", false );
					manager.kill_array.Push(gameObject.name);
				}
				else
				{
					if (other_tag == "BlackWallStatic")
					{
						manager.kill_array.Push(gameObject.name);
						StartCoroutine( "Kill", false );
					}
					else
					{
						if (other_tag == "RedWall")
						{
							if (gameObject.tag == "RedWallFlying")
							{
								manager.kill_array.Push(gameObject.name);
								StartCoroutine( "Kill", false );
							}
						}
						else
						{
							if (other_tag == "BlackWall")
							{
								if (gameObject.tag == "BlackWallFlying")
								{
									manager.kill_array.Push(gameObject.name);
									StartCoroutine( "Kill", false );
								}
							}
							else
							{
								if (other_tag == "RedWallFlying")
								{
									if (gameObject.tag == "BlackWall")
									{
										manager.kill_array.Push(gameObject.name);
										StartCoroutine( "Kill", false );
									}
								}
								else
								{
									if (other_tag == "BlackWallFlying")
									{
										if (gameObject.tag == "RedWall")
										{
											manager.kill_array.Push(gameObject.name);
											StartCoroutine( "Kill", false );
										}
									}
									else
									{
										if (other_tag == "Black")
										{
											if (gameObject.tag == "RedWallFlying" || gameObject.tag == "BlackWallFlying")
											{
												manager.kill_array.Push(gameObject.name);
												StartCoroutine( "Kill", false );
											}
										}
										else
										{
											if (other_tag == "Red")
											{
												if (gameObject.tag == "RedWallFlying" || gameObject.tag == "BlackWallFlying")
												{
													manager.kill_array.Push(gameObject.name);
													StartCoroutine( "Kill", false );
												}
											}
											else
											{
												if (other_tag == "BlackFlying")
												{
													if (!(((Tower)other.gameObject.GetComponent(typeof(Tower))).timer <= 0.2f))
													{
														print("killing tower");
														if (((Tower)other.gameObject.GetComponent(typeof(Tower))).alive)
														{
															other.gameObject.BroadcastMessage("KillFromTower", SendMessageOptions.DontRequireReceiver);
														}
													}
												}
												else
												{
													if (other_tag == "RedFlying")
													{
														if (!(((Tower)other.gameObject.GetComponent(typeof(Tower))).timer <= 0.2f))
														{
															print("killing tower");
															if (((Tower)other.gameObject.GetComponent(typeof(Tower))).alive)
															{
																other.gameObject.BroadcastMessage("KillFromTower", SendMessageOptions.DontRequireReceiver);
															}
														}
													}
													else
													{
														if (other_tag == "Disabled")
														{
															return;
														}
														else
														{
															if (other_tag == "RedStub")
															{
																if (gameObject.tag == "RedWallFlying")
																{
																	manager.kill_array.Push(gameObject.name);
																	StartCoroutine( "Kill", false );
																}
															}
															else
															{
																if (other_tag == "BlackStub")
																{
																	if (gameObject.tag == "BlackWallFlying")
																	{
																		manager.kill_array.Push(gameObject.name);
																		StartCoroutine( "Kill", false );
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The first call per segment retags it and its tower Disabled, spreads DisableInFlight to both
	/// neighbours and asks the tower to DestroyWalls; effects play once per segment. After 0.1 s
	/// Kill passes to both neighbours, except the first segment's link to itself, and the segment
	/// is destroyed unless it is the first one and force is false, in which case it stays at
	/// rest_position as a stub of its owner's colour.
	/// </summary>
	public virtual IEnumerator Kill( bool force  )
	{
		if (!disabled_a)
		{
			gameObject.tag = "Disabled";
			if (previous_sibling.gameObject.tag != "Disabled")
			{
				previous_sibling.BroadcastMessage("DisableInFlight", SendMessageOptions.DontRequireReceiver);
			}
			if (next_sibling.gameObject.tag != "Disabled")
			{
				next_sibling.BroadcastMessage("DisableInFlight", SendMessageOptions.DontRequireReceiver);
			}
			disabled_a = true;
			parent.tag = "Disabled";
			parent.BroadcastMessage("DestroyWalls", SendMessageOptions.DontRequireReceiver);
		}
		// Runs on every call, holding the turn open while segments die.
		manager.can_end_turn = false;
		if (!kill_particle_fired)
		{
			ps_kill.transform.position = transform.position;
			ps_kill.particleSystem.Emit(3);
			ps_kill_smoke.transform.position = transform.position;
			ps_kill_smoke.particleSystem.Emit(3);
			ps_kill_black.transform.position = transform.position;
			ps_kill_black.particleSystem.Emit(3);
			ps_kill_debris.transform.position = transform.position;
			ps_kill_debris.particleSystem.startColor = graphics.renderer.material.GetColor("_Color") * 0.8f;
			ps_kill_debris.particleSystem.Emit(3);
			manager.ShakeCam(0);
			audio.clip = killsound;
			audio.Play();
			kill_particle_fired = true;
		}
		yield return new WaitForSeconds(0.1f);
		if (previous_sibling && previous_sibling != gameObject)
		{
			previous_sibling.BroadcastMessage("Kill", false, SendMessageOptions.DontRequireReceiver);
		}
		if (next_sibling != null)
		{
			next_sibling.BroadcastMessage("Kill", false, SendMessageOptions.DontRequireReceiver);
		}
		alive = false;
		if (!firstchild || force)
		{
			Object.Destroy(gameObject);
		}
		else
		{
			if (owner == 0)
			{
				gameObject.tag = "RedStub";
			}
			if (owner == 1)
			{
				gameObject.tag = "BlackStub";
			}
			transform.position = rest_position;
			graphics.renderer.material = normal_mat;
			emitter.particleSystem.Stop();
		}
	}
	
	/// <summary>
	/// Freezes a segment at rest_position and spreads along the chain both ways, stopping at
	/// segments already tagged Disabled.
	/// </summary>
	public virtual void DisableInFlight()
	{
		if (!disabled_a)
		{
			gameObject.tag = "Disabled";
			if (previous_sibling.gameObject.tag != "Disabled")
			{
				previous_sibling.BroadcastMessage("DisableInFlight", SendMessageOptions.DontRequireReceiver);
			}
			if (next_sibling.gameObject.tag != "Disabled")
			{
				next_sibling.BroadcastMessage("DisableInFlight", SendMessageOptions.DontRequireReceiver);
			}
			manager.can_end_turn = false;
			disabled_a = true;
			transform.position = rest_position;
		}
	}
	public virtual void Main()
	{
		
	}
}
