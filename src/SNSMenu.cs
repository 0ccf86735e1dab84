/*
 * Shows three image buttons across the bottom 30% of the screen, and each one opens a web page.
 * Awake disables the component, so the buttons are drawn only between ShowSNSButtons and
 * HideSNSButtons.
 */
using UnityEngine;

public class SNSMenu :  MonoBehaviour
{
	public Texture2D twitter;
	public Texture2D facebook;
	public Texture2D web;
	public GUISkin mySkin;

	
	void Awake()
	{
		enabled = false;
	}
	
	public void ShowSNSButtons()
	{
		enabled = true;
	}
	
	public void HideSNSButtons()
	{
		enabled = false;
	}
		
	
	void OnGUI() 
	{
		Debug.Log ("Showing linkls");
		GUI.depth = 0;
		GUI.skin = mySkin;
		
		GUILayout.BeginArea (new Rect(0,Screen.height*.7f,Screen.width,Screen.height*.3f));
		GUILayout.BeginHorizontal();

		GUILayoutOption [] op = {GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true)};
		
		if (GUILayout.Button(twitter,op))
		{
			Application.OpenURL("https://social.example/visualnovel");
		}

		if (GUILayout.Button(facebook,op))
		{
			Application.OpenURL("https://social.example/visualnovel");
		}
		
		if (GUILayout.Button(web,op))
		{
			Application.OpenURL("https://pages.example/visualnovel");
		}
		
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		
	}
}
