/*
 * Writes Screenshot.png at twice the screen resolution each time the component is enabled.
 */
using UnityEngine;

[System.Serializable]
public class screen : MonoBehaviour
{
	public virtual void OnEnable()
	{
		Application.CaptureScreenshot("Screenshot.png" , 2 );
	}
	
	public virtual void Update()
	{
		
	}
	public virtual void Main()
	{
		
	}
}
