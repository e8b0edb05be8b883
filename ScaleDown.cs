/*
 * After each enable, shrinks the object from full size to zero over maxtime and lowers the
 * parent's particle emission from 10, reaching 0 at half of maxtime.
 */
using UnityEngine;

[System.Serializable]
public class ScaleDown : MonoBehaviour 
{
	private float timer = 0;
	public float maxtime = 0;
	
	public void Start () 
	{
		
	}
	
	public void OnEnable () 
	{
		transform.localScale = Vector3.one;
		timer = 0;
	}
	
	public void Update () 
	{
		transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, timer/maxtime);
		timer+=Time.deltaTime;
		transform.parent.gameObject.particleSystem.emissionRate = 10*(1-timer/maxtime*2);
	}
	
	public void OnDisable ()
	{
		
	}
}
