/*
 * Lets immediate-mode GUI code lay out in a fixed 1280×800 design space on any screen. startUI
 * saves the current GUI matrix and installs a scaling one, drawing follows, and endUI must then
 * restore the saved matrix.
 */
using UnityEngine;

public class BasicUI : MonoBehaviour
{
	public const float originalWidth = 1280.0f;  // define here the original resolution
	public const float originalHeight = 800.0f; // you used to create the GUI contents 
	
	private Vector3 scale;
	private Matrix4x4 svMat; // normally identity, but we need to keep it to reset matrix at the end
	
	
	protected void startUI ()
	{
		// scale according to resolution change
		scale.x = Screen.width / originalWidth; // calculate hor scale
		scale.y = Screen.height / originalHeight; // calculate vert scale
		scale.z = 1;
		
		// backup GUI matrix (=identity)
		svMat = GUI.matrix; // must be this value
		
		// assign custom GUI matrix to change resolution
		GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, scale);
	}
	
	protected Vector3 adjustWorldPointToUI (Vector3 v)
	{
		// Inverse of the startUI scale: on a 1920-wide screen, x = 960 becomes 640 in design
		// units.
		v.x *= originalWidth / Screen.width;
		v.y *= originalHeight / Screen.height;
		
		return v;
	}
	
	protected void endUI ()
	{
		// reset matrix at end
		GUI.matrix = svMat;
	}
}
