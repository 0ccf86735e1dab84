/*
 * Draws the options as a vertical column of buttons filling the central 80% of the screen and
 * reports the clicked index through OnFinish. ShowMenu enables the component so that OnGUI starts
 * drawing, and a click disables it again before the callback runs.
 */
using UnityEngine;

public class Menu :  MonoBehaviour
{
	public GUISkin skin;
	Texture2D buttonTexture;
	Texture2D selButtonTexture;
	
	string[] options;
	
	public delegate void OnFinishType(int selection);
	public OnFinishType OnFinish;


	void Update () 
	{
	
	}
	
	void TestFinish(int i)
	{
		Debug.Log("Sel"+i);
	}
	
	public void ShowMenu(string[] _options, OnFinishType _OnFinish=null)
	{
		enabled = true;
		options = _options;
		OnFinish = _OnFinish;
	}

	public void SetButtons(string b, string sb)
	{
		// Only the part before the first dot is used as the resource name, so "btn.png" loads the
		// texture "btn".
		string[] parts = b.Split('.');
		buttonTexture = Resources.Load(parts[0], typeof(Texture2D)) as Texture2D;
		parts = sb.Split('.');
		selButtonTexture = Resources.Load(parts[0], typeof(Texture2D)) as Texture2D;
	}
			
	void OnGUI() 
	{
		GUI.depth = 0;
		GUI.skin = skin;

		// The skin's button backgrounds are replaced only after SetButtons has loaded a texture.
		if (buttonTexture!=null)
		{
			GUI.skin.button.normal.background=buttonTexture;
			GUI.skin.button.hover.background = selButtonTexture;
			GUI.skin.button.active.background = selButtonTexture;
		}
		
		GUILayout.BeginArea (new Rect((int)(Screen.width*.1f),
		                              (int)(Screen.height*.1f),
		                              (int)(Screen.width*.8f),
		                              (int)(Screen.height*.8f)));
		GUILayout.BeginVertical();
		
		GUILayoutOption [] op = {GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true)};

		
		for (int i=0; i < options.Length;i++)
		{
			if (GUILayout.Button(options[i],op))
			{
				enabled = false;
				if (OnFinish!=null)
					OnFinish(i);
				
			}	
		}
		GUILayout.EndVertical();
		GUILayout.EndArea();

		
	}
}
