/*
 * Pans the main camera by mouse or touch drag with decaying inertia and softly holds it inside x
 * -9..9 and z 69..87. While FireTower drags its circle or TurnManager reports the UI active, drag
 * input is ignored, and the pan is skipped while TurnManager is shaking. During a shot windup,
 * FireTower calls ShotWindup each frame, which sets the position outright as an offset from the
 * position captured in Start.
 */
using UnityEngine;

[System.Serializable]
public class CameraManager : MonoBehaviour 
{
	private FireTower firetowerscript;
	private TurnManager turnmanagerscript;
	private Vector3 cam_initial_pos;
	public bool dragging;
	public float dragspeed;
	public float stopspeed;
	private Vector3 mousePos;
	public Vector3 inertia;
	public Vector3 cam_min;
	public Vector3 cam_max;
	
	public float strength;
	public float smoothTime;
	private Vector3 velocity;
	private Vector3 point_velocity;
	private float power_velocity;
	
	public Vector3 point;
	public float power;
	public Vector2 angle;
	public Vector3 camproject; //How much its going to be displaced
	public Vector3 mouse_displacement;
	private Rect rect;
	
	/// <summary>
	/// velocity and point_velocity are SmoothDamp state that ShotWindup carries from call to call.
	/// </summary>
	public CameraManager()
	{
		strength = 1.0f;
		smoothTime = 0.3f;
		velocity = Vector3.zero;
		point_velocity=Vector3.zero;
	}
	
	public void Start()
	{
		firetowerscript = (FireTower)gameObject.GetComponent(typeof(FireTower));
		turnmanagerscript = (TurnManager)gameObject.GetComponent(typeof(TurnManager));
		cam_initial_pos = Camera.main.transform.position;
	}
	
	public void Update()
	{
		float x = 0;
		float y = 0;
		
		// Add inertia
		if (!firetowerscript.dragging_circle && !turnmanagerscript.ui_active)
		{
			if (Input.GetMouseButtonDown(0))
			{
				dragging = true;
				mousePos = Input.mousePosition;
				
				// The drag starts from the first touch's position when any touch is still active,
				// otherwise from the mouse position.
				int touching=0;
				
				foreach(Touch touch in Input.touches)
				{
					if (touch.phase!=TouchPhase.Ended && touch.phase!=TouchPhase.Canceled)
						touching++;
				}
				
				if (touching>0)
				   mousePos = Input.GetTouch(0).position;
			}
		
			if (Input.GetMouseButtonUp(0))
			{
				dragging = false;
				// On release the last frame's displacement becomes inertia, which the Lerp below
				// shrinks toward zero at rate stopspeed.
				inertia = mouse_displacement;
			}
			
			if (dragging)
			{		
				// x and y stay zero unless dragging, so mouse_displacement moves the camera only
				// during a drag, and after release only inertia does.
				x = Screen.width * 1.0f/619 / Camera.main.aspect;
				y = Screen.height * 1.0f/619 / Camera.main.aspect;
			    // The mouse delta since last frame is scaled by deltaTime and by dragspeed
			    // relative to screen width, so on a 1080-pixel-wide screen the factor is exactly
			    // dragspeed.
			    mouse_displacement = ( (Input.mousePosition-mousePos) * Time.deltaTime )* (dragspeed/(Screen.width * 1.0f/1080));
				inertia = Vector3.zero;
				mousePos = Input.mousePosition;
			}
		}
		
		inertia = Vector3.Lerp(inertia, Vector3.zero, stopspeed * Time.deltaTime);
		
		// Screen x moves world x and screen y moves world z, both subtracted so the view follows
		// the pointer, and 0.7 of the gap is closed per frame.
		if (!turnmanagerscript.shaking)
		Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position,new Vector3(Camera.main.transform.position.x - mouse_displacement.x*x - inertia.x, 
		                                               Camera.main.transform.position.y, Camera.main.transform.position.z - mouse_displacement.y*y - inertia.y), 0.7f);
		// Out-of-bounds positions are pulled 10% of the way back each frame rather than clamped,
		// e.g. x = -11 becomes -10.8, then -10.62.
		if (Camera.main.transform.position.x < -9)
		{
			Camera.main.transform.position = new Vector3(Mathf.Lerp(Camera.main.transform.position.x, -9, 0.1f),
			                                             Camera.main.transform.position.y, Camera.main.transform.position.z);
		}
		
		if (Camera.main.transform.position.x > 9)
		{
			Camera.main.transform.position = new Vector3(Mathf.Lerp(Camera.main.transform.position.x, 9, 0.1f),
			                                             Camera.main.transform.position.y, Camera.main.transform.position.z);
		}
		
		
		if (Camera.main.transform.position.z < 69)
		{
			Camera.main.transform.position = new Vector3(Camera.main.transform.position.x,
			                                              Camera.main.transform.position.y, Mathf.Lerp(Camera.main.transform.position.z, 69, 0.1f));
		}
		
		if (Camera.main.transform.position.z > 87)
		{
			Camera.main.transform.position = new Vector3(Camera.main.transform.position.x,
			                                             Camera.main.transform.position.y, Mathf.Lerp(Camera.main.transform.position.z, 87, 0.1f));
		}
	}
	
	public void ShotWindup()
	{
		Vector3 move = -Camera.main.transform.forward * Vector3.Distance(firetowerscript.tower.transform.position,firetowerscript.tower.transform.position+ new Vector3(0, 
		                                                                                 Camera.main.transform.position.y,0));
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(ray, out hit, 500))
		{
			// A zero camproject marks the first windup frame, so the aim point snaps to the hit
			// and smoothed power restarts from 0.
			if (camproject==Vector3.zero)
			{
				point = hit.point;
				power = 0;
			}
					
			// Power eases slowly (1.5 × smoothTime) while the aim point follows almost at once
			// (0.1 × smoothTime).
			power = Mathf.SmoothDamp(power,firetowerscript.power,ref power_velocity, smoothTime*1.5f);
			point = Vector3.SmoothDamp(point, hit.point, ref point_velocity, smoothTime*0.1f);
			angle = new Vector2(firetowerscript.tower.transform.position.x, firetowerscript.tower.transform.position.z) 
				- new Vector2(point.x, point.z);
			angle = angle.normalized;
			
			if (camproject == Vector3.zero)
				camproject = angle * (power * firetowerscript.maxdistance * strength);
			
			camproject = Vector3.SmoothDamp(camproject, angle * (power * firetowerscript.maxdistance * strength), 
			                                ref velocity, smoothTime);
			Debug.DrawRay(firetowerscript.tower.transform.position, new Vector3(camproject.x, 0, camproject.y), Color.blue);
			// The Vector2's y is used as world z, so at full power the camera shifts maxdistance ×
			// strength away from the aim point.
			Camera.main.transform.position = new Vector3(cam_initial_pos.x + camproject.x, cam_initial_pos.y, cam_initial_pos.z + camproject.y);
		}		
	}
}
