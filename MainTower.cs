/*
 * Watches a main tower's wall connections and ends the game once they are lost. After the first
 * connection appears, each frame scans the surviving stubs in connections_array. If none passes
 * the tag and sibling test, it hides the top, disables the wind, emits the kill particles at the
 * tower, starts TurnManager.GameEnd for the owner and kills the tower.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class MainTower : MonoBehaviour {
	
	public Tower towerscript;
	public bool first_move_made = false;
	public float wait = 1f;
	bool connection_exists;
	public GameObject spinning_top;
	public GameObject wind;
	private TurnManager manager;
	
	private bool game_over = false;
	private GameObject ps;
		
		
	public IEnumerator Start ()
	{
		ps = GameObject.Find ("ps_maintower_kill");
		
		// Start is a coroutine, so the sound plays wait seconds after the tower appears.
		towerscript = GetComponent(typeof(Tower)) as Tower;
		// play sound
		yield return new WaitForSeconds(wait);
		
		audio.Play();
	}
	
	public void Update () 
	{		
		// detect if it has any connection to any wall
		if (towerscript.connections_array.length>0)
			first_move_made = true;
		
		if (first_move_made)
		{
			connection_exists=false;
		
			foreach (GameObject stub in towerscript.connections_array)
			{
				if (stub) // if it was not killed
				// detect if it has any connection to any wall
				if ((towerscript.owner==0 && stub.tag != "RedStub") || 
				    (towerscript.owner==1 && stub.tag != "BlackStub" || 
				    ((Wall)stub.GetComponent(typeof(Wall))).next_sibling != null))
							connection_exists = true;
			}
			if (!connection_exists && !game_over)
			{
				print("asd");
				if(spinning_top)
				spinning_top.renderer.enabled = false;
				wind.active = false;
				ps.transform.position = transform.position;
				ps.particleSystem.Emit(9);
				// game_over makes the end sequence run only once.
				game_over=true;
				
				manager = GameObject.FindWithTag("Manager").GetComponent("TurnManager") as TurnManager;
				StartCoroutine(manager.GameEnd(towerscript.owner));

				StartCoroutine(towerscript.Kill());
			}
		}
	}
}
