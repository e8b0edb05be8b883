/*
 * Spins a tower top slowly unless selected, and plays a damage pulse while factor is positive.
 * Factor decays by 3 per second; meanwhile the yaw is set to 360 × factor, the height changes and
 * the scale is 0.7 + 0.4 × factor, e.g. 1.1 at factor 1.
 */
using UnityEngine;

[System.Serializable]
public class RotateTop : MonoBehaviour
{	
	public float factor = 0;
	public bool selected = false;
	/// <summary>
	/// Rises at 3 per second while selected until it reaches at least 1, falls back while
	/// unselected, and only changes height during a pulse.
	/// </summary>
	float selected_factor=0;
	
	public void Update () 
	{
		if (selected && selected_factor < 1)
			selected_factor+=Time.deltaTime*3;
		
		if (!selected)
		// Normal Rotation
		transform.Rotate(Vector3.up*Time.deltaTime*10);
		
		if (factor > 0)
		{
		// Faster Rotation on damage
		// localRotation
			transform.localEulerAngles = new Vector3(transform.localEulerAngles.x,360*factor,
			                                         transform.localEulerAngles.z);
			
			// Move top downwards
			transform.localPosition = new Vector3(transform.localPosition.x, -0.2f + 
			                                      selected_factor * 0.15f + factor * 0.1f,
			                                      transform.localPosition.z);
			// Upsize top
			transform.localScale = new Vector3(0.7f + factor*0.4f,0.7f + factor*0.4f,0.7f + factor*0.4f);
		}
		
		// Reduce damage over time
		if (factor > 0)
		factor-= Time.deltaTime * 3;
		
		if (selected==false && selected_factor > 0)
		selected_factor-=Time.deltaTime*3;
	}
}
