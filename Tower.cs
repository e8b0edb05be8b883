/*
 * A Unity component for a launched tower piece: it arcs toward a target along two animation
 * curves, drops a chain of wall pieces behind it, then hardens or disables those walls.
 * FlyToTarget drives the flight each frame and calls SpawnWallPiece whenever the tower passes one
 * wall length beyond the last piece. After landing it runs EnableWalls and, three seconds later,
 * HardenWalls, then retags the tower by owner. Start fills the arrays and scene references that
 * these methods use. Trigger contacts while the tower is flying lead to KillFromTower, which ends
 * either at a wall piece or at Kill, which plays effects, kills connected walls and destroys the
 * tower.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;
using Boo.Lang.Runtime;

public class Tower : MonoBehaviour{
	public GameObject wall_prefab;
	public GameObject wall_collider_prefab;
	public AnimationCurve fly_curve;
	public AnimationCurve lerp_curve;
	/// <summary>
	/// FlyToTarget multiplies this by power, making it the flight duration in seconds: speed 1 and
	/// power 5 gives 5 s. The arc height is also scaled by it.
	/// </summary>
	public float speed = 1;
	public GameObject parent;
	public float wallsize = 1;
	public GameObject graphics;
	public GameObject spinning_top;
	/// <summary>
	/// 0 gives the Red tags and any other value gives the Black tags.
	/// </summary>
	public int owner;
	public int turn_created;
	public Vector3 final_target;
	public GameObject wallclone;
	/// <summary>
	/// Every wall piece this tower spawned, in spawn order.
	/// </summary>
	public Array wallclone_array;
	Vector3 initial_position;
	Vector3 wall_position;
	GameObject previous_wall_clone;
	/// <summary>
	/// Holds the first wall piece of each chain launched from this tower, pushed by child towers
	/// whose parent is this one, so that Kill can reach them.
	/// </summary>
	public Array connections_array;
	public int tower_id;
	TurnManager manager;
	FireTower firetower;
	RotateTop topscript;
	/// <summary>
	/// Seconds since this component began updating. Kill and KillFromTower ignore calls made in the
	/// first 0.2 s.
	/// </summary>
	public float timer = 0.0f;
	public bool alive = true;
	GameObject ps_land;
	GameObject ps_kill;
	GameObject ps_kill_smoke;
	GameObject ps_kill_black;
	GameObject ps_kill_debris;
	GameObject ps_kill_scorch;
	bool kill_particle_fired;
	ObjectPool pool;
	public AudioClip popsound;
	public AudioClip landsound;
	public AudioClip killsound;

	public virtual void Start () {
		connections_array = new Array();
		wallclone_array = new Array();
		firetower = (FireTower) GameObject.FindWithTag("Manager").GetComponent("FireTower");
		ps_land = GameObject.Find("ps_tower_land");
		if (spinning_top) topscript = (RotateTop) spinning_top.GetComponent("RotateTop");
		ps_kill = GameObject.Find("ps_tower_kill");
		ps_kill_smoke = GameObject.Find("ps_tower_kill_smoke");
		ps_kill_black = GameObject.Find("ps_tower_kill_black");
		ps_kill_debris = GameObject.Find("ps_tower_kill_debris");
		ps_kill_scorch = GameObject.Find("ps_tower_kill_scorch");
		pool = (ObjectPool) GameObject.FindWithTag("Manager").GetComponent(typeof(ObjectPool));
		audio.clip = popsound;
		audio.Play();
	}

	public virtual void Update () {
		timer += Time.deltaTime;
		// Only the tower that FireTower currently holds marks its spinning top as selected, with
		// the spin factor following the current power.
		if ((firetower.tower == gameObject)){
			if (spinning_top){
				topscript.selected = true;
				topscript.factor = firetower.power;
			}
		} else { 
			if (spinning_top) topscript.selected = false;
		}
	}

	public virtual IEnumerator FlyToTarget (Vector3 dir, float power) {
		manager = (TurnManager) GameObject.FindWithTag("Manager").GetComponent("TurnManager");
		initial_position = transform.position;
		wall_position = initial_position;
		Ray ray = new Ray(transform.position, dir);
		final_target = ray.GetPoint(power);   
		float t = 0;
		// The first piece rests 1.35 wall lengths along the ray, the next at 2.35, and so on.
		float wallcount = 1.35f;
		speed *= power;
		while ((t < speed) && (alive == true)){
			if (gameObject != null){
				// Set again every frame so the turn cannot end while the tower is in the air.
				manager.can_end_turn = false;
				// Horizontal progress follows lerp_curve, then y is replaced by fly_curve scaled
				// by the flight duration above the launch height.
				transform.position = Vector3.Lerp(initial_position, final_target, lerp_curve.Evaluate(t/speed)); 
				float height = initial_position.y + (fly_curve.Evaluate(t/speed)*speed);
				Vector3 position = transform.position;
				position.y = height;
				transform.position = position;
				t += Time.deltaTime;
				// power/(power/wallsize) reduces to wallsize. A piece spawns once the curve-driven
				// point on the ray is at least one wall length from the last rest position, so at
				// most one piece spawns per frame.
				if (Vector3.Distance(ray.GetPoint(power*lerp_curve.Evaluate(t/speed)), wall_position) >=  power/((power/wallsize)))
					{    
						SpawnWallPiece(ray.GetPoint(power/(power/wallsize)*wallcount), dir); 
						wallcount += 1;
					}
			}
			// Spin speed falls from 750 to 250 degrees per second as t/speed goes from 0 to 1.
			transform.Rotate(Vector3.up * Time.deltaTime * 500 * (1.5f - (t/speed)));
			yield return null;
		}

		// A tower killed in flight leaves the loop with alive false and skips the landing.
		if (alive == true){
			ps_land.transform.position = final_target;
			ps_land.particleSystem.Emit(10);
		
			transform.position = final_target;
			manager.ShakeCam(-1); // Landing
			
			audio.clip = landsound;
			audio.Play();
			
			// Kept so that the check after the waits can tell whether the tower was destroyed
			// meanwhile.
			GameObject reference = gameObject;
			// EnableWalls runs alongside this wait and processes one piece every 0.1 s.
			if (spinning_top != null) StartCoroutine(EnableWalls());
			yield return new WaitForSeconds(3f);
			HardenWalls();
			
			yield return new WaitForSeconds(.1f);
			if ((reference == null) || (alive == false))
				yield break;
			// The tower takes its static owner tag only after its walls are hardened.
			if (gameObject && owner == 0) gameObject.tag = "Red";
			if (gameObject && owner == 1) gameObject.tag = "Black";
		} 
	}

	/// <summary>
	/// The piece starts at the tower's current position, and its Fall coroutine carries it to pos.
	/// Pieces are named from a counter that goes down, are linked to their previous piece, and the
	/// first piece is registered with the parent tower. This needs manager, which FlyToTarget sets.
	/// </summary>
	public virtual void SpawnWallPiece (Vector3 pos, Vector3 dir) {
		wallclone = (GameObject) Instantiate(wall_prefab, transform.position, Quaternion.LookRotation(dir));
		wallclone.name = manager.wallindex.ToString();
		manager.wallindex--;
		wallclone.transform.parent = manager.dynamics_container.transform;
		wallclone_array.Push(wallclone);
		// Pieces laid by a disabled tower are disabled too.
		if (gameObject.tag == "Disabled") wallclone.tag = "Disabled";
		Wall wallscript = null;
		if (previous_wall_clone){
			wallscript = (Wall) previous_wall_clone.GetComponent("Wall");
			wallscript.next_sibling = wallclone;
		}
		else ((Tower) parent.GetComponent(typeof(Tower))).connections_array.Push(wallclone);
		wallscript = (Wall) wallclone.GetComponent("Wall");
		wallscript.start_parent = parent;
		wallscript.parent = gameObject;
		wallscript.owner = owner;
		wallscript.turn_created =  turn_created;
		wall_position = pos;
		wallscript.rest_position = pos;
		if (previous_wall_clone) wallscript.previous_sibling = previous_wall_clone;
		StartCoroutine(wallscript.Fall());
		previous_wall_clone = wallclone;

	} 

	/// <summary>
	/// If any piece is flagged disabled_a, all pieces are flagged through DestroyWalls and the rest
	/// are left unhardened.
	/// </summary>
	public virtual IEnumerator EnableWalls () {
		Wall wallscript = null;
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(wallclone_array);
		while (enumerator.MoveNext()) {
			GameObject wall = (GameObject) enumerator.Current;
			yield return new WaitForSeconds(.1f);
			if (wall){
				wallscript = (Wall) wall.GetComponent("Wall");
				UnityRuntimeServices.Update(enumerator, wall);
				if (wallscript.disabled_a == true)
				{
					DestroyWalls();
					yield break;
				}
				if (owner == 0){ 
					UnityRuntimeServices.Update(enumerator, wall);
					wall.tag = "RedWallFlying";
				} else {
					UnityRuntimeServices.Update(enumerator, wall);
					wall.tag = "BlackWallFlying";
				}
				wallscript.Harden();
			}
		}
	}

	/// <summary>
	/// Only sets the flag on pieces that still exist and destroys nothing itself.
	/// </summary>
	public virtual void DestroyWalls () {
		Wall wallscript = null;
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(wallclone_array);
		while (enumerator.MoveNext()) {
			GameObject wall = (GameObject) enumerator.Current;
			if (wall){
				wallscript = (Wall) wall.GetComponent("Wall");
				UnityRuntimeServices.Update(enumerator, wall);
				wallscript.disabled_a = true;
			}
		}
	}
	
	public virtual void HardenWalls () {
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(wallclone_array);
		while (enumerator.MoveNext()) {
			GameObject wall = (GameObject) enumerator.Current;
			// Disabled pieces, stub pieces and destroyed pieces keep their current state.
			if (wall && wall.tag != "Disabled" && wall.tag != "RedStub" && wall.tag != "BlackStub")
			   if (owner == 0) {
					UnityRuntimeServices.Update(enumerator, wall);
					wall.tag = "RedWallStatic";
				} else {
					UnityRuntimeServices.Update(enumerator, wall);
					wall.tag = "BlackWallStatic";
				}
		}
	}
	
	public virtual void OnTriggerEnter (Collider other) {
		// Contacts count only while the tower's tag is the flying tag that matches its owner.
		if (((gameObject.tag == "RedFlying") && (owner == 0)) || ((gameObject.tag == "BlackFlying") && (owner == 1))){ 
			if (((Wall) other.gameObject.GetComponent(typeof(Wall))))
				if (((Wall) other.gameObject.GetComponent(typeof(Wall))).parent != gameObject)
					KillFromTower();
				else return;
			KillFromTower();
		}
	}

	/// <summary>
	/// The alive guard makes the death sequence run at most once. Clearing alive also stops the
	/// FlyToTarget loop.
	/// </summary>
	public virtual IEnumerator Kill () {
		if ((timer < 0.2f))
			yield break;
		if (alive == true)
		{
			print ("tower dying");
			alive = false;
			manager = (TurnManager) GameObject.FindWithTag("Manager").GetComponent("TurnManager");
			manager.can_end_turn = false;
			if(!kill_particle_fired){
				ps_kill.transform.position = transform.position;
				ps_kill.particleSystem.Emit(9);
				ps_kill_smoke.transform.position = transform.position;
				ps_kill_smoke.particleSystem.Emit(9);
				ps_kill_black.transform.position = transform.position;
				ps_kill_black.particleSystem.Emit(9);
				ps_kill_debris.transform.position = transform.position;
				ps_kill_debris.particleSystem.startColor = graphics.renderer.material.GetColor("_Color")*0.8f;
				ps_kill_debris.particleSystem.Emit(9);
				ps_kill_scorch.transform.position = transform.position+new Vector3(0, 0.01f, 0);
				ps_kill_scorch.particleSystem.Emit(1);
				manager.ShakeCam(1);
				
				audio.clip = killsound;
				// The pitch varies between 0.8 and 1.3 so that repeated deaths do not sound
				// identical.
				audio.pitch = Random.Range(0.8f,1.3f);
				audio.Play();
				kill_particle_fired = true; // Fire only one time
			}
			// After 0.2 s, Kill is broadcast to the first piece of each connected chain. The
			// renderers are then hidden, and the object is destroyed 1.6 s later.
			yield return new WaitForSeconds(.2f);
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(connections_array);
			while (enumerator.MoveNext()) {
				GameObject wallpiece = (GameObject) enumerator.Current;
				if (wallpiece){
					wallpiece.BroadcastMessage("Kill", true, SendMessageOptions.DontRequireReceiver);
					UnityRuntimeServices.Update(enumerator, wallpiece);
				}
			}
			if (spinning_top) spinning_top.renderer.enabled = false;
			if (graphics) graphics.renderer.enabled = false;
			yield return new WaitForSeconds(1.6f); 
			Destroy(gameObject);
		}
	}
	
	public virtual void KillFromTower () {
		if ((timer < 0.2f))
			return;
		print ("killing from tower");
		// Kills from the last spawned piece, or the tower itself if no piece was laid yet.
		if (wallclone) wallclone.BroadcastMessage("Kill", true, SendMessageOptions.DontRequireReceiver);
		else StartCoroutine(Kill());
	}
}
