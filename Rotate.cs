/*
 * Spins the object about its local forward axis at 100 × factor degrees per second.
 */
using UnityEngine;

[System.Serializable]
public class Rotate : MonoBehaviour {
	
	public float factor=1;
	
	public void Update () 
	{
		transform.Rotate(Vector3.forward*Time.deltaTime*100*factor);
	}
}
