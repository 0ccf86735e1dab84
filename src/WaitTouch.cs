/*
 * A full-screen button waits for one press, then disables the component and calls OnFinish; Awake
 * keeps it disabled until DoWaitTouch runs.
 */
using UnityEngine;

public class WaitTouch :  MonoBehaviour
{
	public GUISkin skin;
	
	public delegate void OnFinishType();
	public OnFinishType OnFinish;
	
	void Awake()
	{
		enabled=false;	
	}
	
	public void DoWaitTouch(OnFinishType _OnFinish)
	{
		OnFinish = _OnFinish;
		enabled=true;
	}
	
	public void OnGUI()
	{
		GUI.skin = skin;
		
		if (GUI.Button(new Rect(0,0,Screen.width,Screen.height),string.Empty))
		{
			Debug.Log ("Detected");
			enabled = false;
			OnFinish();	
		}
	}
	
}
