/*
 * Shows the screen width in the attached GUIText once at start.
 */
using UnityEngine;

[System.Serializable]
public class Resolution_sebug : MonoBehaviour 
{
	public void Start () 
	{
		this.guiText.text = Screen.width.ToString();
	}
	
	public void Update () 
	{
	}
}
