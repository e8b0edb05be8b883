/*
 * Turns a click-drag on one of the current player's towers into a shot: pick a tower, grab it or
 * its drag circle, pull back to set power and direction, and release to fire a new tower. Update
 * resets shot_blocked and hides the side indicators every frame. Then, when no tower has been
 * fired, the turn is this client's or play is local, and no UI is active, it steps a state machine
 * over tower_selected, dragging and dragging_circle. While a circle drag is held, it drives
 * CameraManager's windup. Fire passes the rounded angle and power to TurnManager and to the new
 * Tower's flight coroutine.
 */
using UnityEngine;

[System.Serializable]
public class FireTower : MonoBehaviour
{
	
	// status of tower being
	public float maxdistance = 5;
	public float firedistance = 2;
	public float power;
	/// <summary>
	/// Maps distance/maxdistance to shot power; a release fires only when the result is above 0.3.
	/// </summary>
	public AnimationCurve powercurve;
	public Vector2 angle;
	public bool shot_blocked;
	
	//State Machine
	public bool tower_selected = false;
	private bool dragging = false;
	/// <summary>
	/// CameraManager also reads this and stops panning while it is true.
	/// </summary>
	public bool dragging_circle = false;
	public GameObject tower;
	private TurnManager turnmanager;
	private CameraManager cameramanager;
	public GameObject drag_circle;
	public GameObject tower_marker;
	public GameObject leftindicator;
	public GameObject rightindicator;
	
	/// <summary>
	/// Counter for new tower ids, so the first fired tower gets id 3 and its GameObject is named
	/// "3".
	/// </summary>
	public int towers_created = 2;
	public GameObject[] powerbars;
	
	public GameObject drawbackline;
	
	public Vector3 dragPos;
	public GameObject dragps;
	public AudioClip dragsound;
	public AudioClip selectsound;
	
	public float wobbleSpeed = 0.3f;
	private Vector3 velocity = Vector3.zero;
	Vector3 oldV = Vector3.zero;
	
	private float oldPower = 0;
	
	public void Start()
	{
		turnmanager = gameObject.GetComponent(typeof(TurnManager)) as TurnManager;
		cameramanager = gameObject.GetComponent(typeof(CameraManager)) as CameraManager;
		
	}
	
	public void SelectTower()
	{
		if(Input.GetMouseButtonDown(0))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition); 
			RaycastHit hit = new RaycastHit();
				
			if( Physics.SphereCast(ray, 0.6f, out hit, 200))
			{
				Debug.DrawLine(ray.origin, hit.point);			
				// Only towers tagged for the player whose turn it is can be picked, and the
				// tower's id is also stored on TurnManager.
				if(hit.transform.gameObject.tag == turnmanager.current_tag)
				{
					if (tower_selected)
					{
						tower_selected = true;
						tower = hit.transform.gameObject;
					}
					
					tower_selected = true;
					tower = hit.transform.gameObject;
					turnmanager.selected_tower_id = ((Tower)tower.GetComponent(typeof(Tower))).tower_id;
					
					drag_circle.transform.position = tower.transform.position;
					drag_circle.transform.localScale = new Vector3(0.1f, 0.02f, 0.1f);
						
					drag_circle.transform.localScale = new Vector3 (0.1f, 0.02f, 0.1f);
					tower_marker.transform.position = tower.transform.position;
			}
		}
	}
	}
	
	/// <summary>
	/// A press on the selected tower or its drag circle starts the circle drag, and a press
	/// elsewhere clears dragging so SelectTower runs again.
	/// </summary>
	public void StartDragOnTower()
	{
		// detect mouse down
		if(Input.GetMouseButtonDown(0))
			dragging = true;
		if (Input.GetMouseButtonUp(0))
			dragging = false;
		
		if(dragging && !dragging_circle)
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit = new RaycastHit();
					
			if(Physics.SphereCast(ray, 0.6f, out hit, 200))
			{
				Debug.DrawLine (ray.origin, hit.point);
				if(hit.transform.gameObject == tower || hit.transform.gameObject == drag_circle)
					dragging_circle = true;
				
				else
				   dragging = false;
			}			
		}
	}
	
	/// <summary>
	/// Runs every frame of a circle drag: the distance from tower to cursor hit sets power, and the
	/// direction points from cursor to tower, so the shot goes opposite the pull.
	/// </summary>
	public void DragTowerCircle()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit = new RaycastHit();
		if(Physics.Raycast(ray, out hit, 200))
		{
			Debug.DrawRay (hit.point, hit.normal, Color.green);
			Debug.DrawLine (hit.point, tower.transform.position, Color.green);
		}
		
		// fire on letting go
		
		// distance between tower and mouse impact
		float distance = Vector3.Distance(tower.transform.position, hit.point);
		
		// calculate power depending on distance
		power = powercurve.Evaluate(distance / maxdistance);
		dragPos = new Vector3(hit.point.x, 0 ,hit.point.z);
		// angle between tower and normalized vector2
		angle = (new Vector2(tower.transform.position.x,tower.transform.position.z) 
		 - new Vector2(hit.point.x,hit.point.z));
		angle = angle.normalized;
		Debug.DrawRay(tower.transform.position, new Vector3(angle.x,0,angle.y), Color.red);	
	
		if( Input.GetMouseButtonUp(0))
		{
			// Pulls with power of 0.3 or below are released without firing; either way the drag
			// state and visuals are reset.
			if (power>0.3F)
		  Fire(((Tower)tower.GetComponent(typeof(Tower))).tower_id, new Vector3(angle.x,0,angle.y), 
			   power * firedistance);
			dragging_circle = false;
			power = 0;
			angle = Vector3.zero;
			drag_circle.transform.localScale = new Vector3(0.1f,0.02f,0.1f);
			drawbackline.transform.localScale = new Vector3(0.010f,0.01f,0.01f);
		}
		else
		{
			cameramanager.ShotWindup();
            drag_circle.transform.localScale = new Vector3( ((maxdistance*2)*power), 0.4263864f, 
			                                               ((maxdistance*2)*power));
			
			// The line lengthens with pull distance while its height thins from 0.1 to 0.02 as
			// power goes from 0 to 1.
			drawbackline.transform.localScale = new Vector3(distance/20, 0.1f-0.08f*(power),0.2f);
			
			AudioSource camera_audio = Camera.main.GetComponent(typeof(AudioSource)) as AudioSource;
			
			// The sound plays when floor(power × 10) moves by a step, e.g. power 0.34 after step 2
			// gives step 3, pitch 1.208 and volume 0.536.
			if (Mathf.Abs(oldPower-Mathf.Floor(power*10))>0.8f)
			{
				camera_audio.pitch = 0.8f+power*1.2f;
				camera_audio.volume = 0.4f+power*0.4f;
				camera_audio.clip=dragsound;
				camera_audio.Play();
				
				oldPower= Mathf.Floor(power*10);
			}				
			
			// wobble circle!!!1eleven
			drag_circle.transform.rotation = Quaternion.Lerp(drag_circle.transform.rotation, 
			 Quaternion.LookRotation(new Vector3(angle.x,0,angle.y)), wobbleSpeed * Time.deltaTime);
						
			tower_marker.transform.rotation = Quaternion.Lerp(tower_marker.transform.rotation, 
			 Quaternion.LookRotation(new Vector3(angle.x,0,angle.y)), wobbleSpeed * Time.deltaTime);
					
			int layermask=0;
			
			// 512 and 256 are single-bit masks chosen by player; inverting the chosen one lets the
			// side rays hit every other layer.
			if (turnmanager.current_player==0)
			 layermask = 512;
			else
			 layermask = 256;
			
			layermask = ~layermask;	
			
				
			// Two rays of length 1 start 0.1 to each side of the tower along the shot direction,
			// and a hit on either sets shot_blocked and moves that side's indicator to the hit.
			Vector3 cross = Vector3.Cross(new Vector3(angle.x, 0, angle.y), transform.up).normalized*0.1f;			
			
			if (Physics.Raycast(tower.transform.position + cross + new Vector3(0, 0.1f, 0), 
			                    new Vector3(angle.x, 0,angle.y), out hit, 1, layermask))
			{
				Debug.DrawRay (tower.transform.position + cross + new Vector3(0, 0.1f, 0)
				               ,  new Vector3(angle.x, 0,angle.y), Color.red);	
				leftindicator.transform.position = hit.point;
				shot_blocked = true;
			}
			else
			{
				Debug.DrawRay (tower.transform.position + cross + new Vector3(0, 0.1f, 0)
				               ,  new Vector3(angle.x, 0,angle.y), Color.yellow);	
				leftindicator.transform.position = new Vector3(0,-10, 0);
			}
			

			if (Physics.Raycast(tower.transform.position - cross + new Vector3(0, 0.1f, 0), 
			                    new Vector3(angle.x, 0,angle.y), out hit, 1, layermask))
			{
				Debug.DrawRay (tower.transform.position - cross + new Vector3(0, 0.1f, 0)
				               ,  new Vector3(angle.x, 0,angle.y), Color.red);	
				rightindicator.transform.position = hit.point;
				shot_blocked = true;
			}
			else
			{
				Debug.DrawRay (tower.transform.position - cross + new Vector3(0, 0.1f, 0)
				               ,  new Vector3(angle.x, 0,angle.y), Color.yellow);	
				rightindicator.transform.position = new Vector3(0,-10, 0);
			}
		}		
	}
	
	/// <summary>
	/// Spawns the fired tower at its parent's position under the next id, starts its flight, and
	/// sets tower_fired, which stops input in Update while it stays set.
	/// </summary>
	public void Fire(int tower_id, Vector3 fire_angle, float fire_power)
	{		
		towers_created++;
		// Towers are found by their id as a name, matching the naming done below.
		tower = GameObject.Find(tower_id.ToString());
		GameObject fired_tower = (GameObject)Instantiate(turnmanager.tower_prefab,
		                                                 tower.transform.position,Quaternion.identity);
		
		Tower scr = fired_tower.GetComponent("Tower") as Tower;
		
		print(fire_power);
		// Direction is rounded to six decimals and power to five before being stored and used,
		// e.g. 0.7071068 becomes 0.707107.
		fire_angle.x = Mathf.Round(fire_angle.x *1000000)/1000000;
		fire_angle.y = Mathf.Round(fire_angle.y *1000000)/1000000;
		fire_angle.z = Mathf.Round(fire_angle.z *1000000)/1000000;
		fire_power = Mathf.Round(fire_power *100000)/100000;
		
		print(fire_power);
		
		// project it locally
		
		turnmanager.power=fire_power;
		turnmanager.angle = fire_angle;
		
		// projectfly to target
		StartCoroutine(scr.FlyToTarget(turnmanager.angle, turnmanager.power));
		
		// other stuff
		scr.parent = tower;
		scr.owner = turnmanager.current_player;
		scr.turn_created = turnmanager.turncounter;
		scr.tower_id  = towers_created;
		fired_tower.name = towers_created.ToString();
		fired_tower.transform.parent = turnmanager.dynamics_container.transform;
		
		Reset();
		
		turnmanager.tower_fired = true;			
	}
	
	/// <summary>
	/// Clears the selection and parks the circle and marker at (100,100,100) with their default
	/// scales.
	/// </summary>
	public void Reset()
	{
		tower_selected = false;
		tower = null;
		drag_circle.transform.position = new Vector3(100,100,100);
		drag_circle.transform.localScale = new Vector3(0.1f,0.02f,0.1f);
		tower_marker.transform.position = new Vector3(100,100,100);
		
		drawbackline.transform.localScale = new Vector3(0.010f,0.01f,0.01f);
	}
	
	public void Update()
	{
		shot_blocked = false;
		
		// Hide indicators
		leftindicator.transform.position = new Vector3(0,-10,0);
		rightindicator.transform.position = new Vector3(0, -10, 0);
		
		// Within these gates, StartDragOnTower can set dragging_circle so DragTowerCircle runs in
		// the same frame, and SelectTower runs only when no drag is underway.
		if (!turnmanager.tower_fired)
		if (turnmanager.current_player == turnmanager.my_id || turnmanager.local)
		if (!turnmanager.ui_active)
		{			
		if (tower_selected)
			StartDragOnTower();

		if (dragging_circle)
			DragTowerCircle();	
		
		if (!dragging && !dragging_circle)
  		    SelectTower();

		}
	}
}
