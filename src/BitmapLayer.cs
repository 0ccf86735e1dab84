/*
 * Draws the story's full-screen background and at most one character sprite with immediate-mode
 * GUI, using textures loaded by name from the Resources folders 0_BG and 0_CHR. SetBkg, SetChar
 * and HideChar only change the held textures, and OnGUI redraws from them on every GUI pass.
 */
using UnityEngine;

public class BitmapLayer : MonoBehaviour
{
    public Texture2D bg;
    Texture2D char1;
    int c1x, c1y;

    void Start ()
    {
    }
    
    public void SetBkg (string name)
    {
        bg = Resources.Load ("0_BG/" + name, typeof(Texture2D)) as Texture2D;
    }
    
    public void SetChar(string name, int x, int y)
    {
        // Only the previous character texture is unloaded before the new one replaces it;
        // backgrounds are swapped without unloading.
        if (char1 != null)
            UnityEngine.Resources.UnloadAsset(char1);
        char1 = Resources.Load ("0_CHR/" + name, typeof(Texture2D)) as Texture2D;
        c1x = x;
        c1y = y;
        Debug.Log("CHR "+ name);
    }
    
    public void HideChar()
    {
        char1 = null;
        Debug.Log("Hiding");
    }
    
    void OnGUI ()
    {
        // Higher depth is drawn underneath, so this layer sits behind GUI drawn at depth 0.
        GUI.depth = 1; //for order in the draw calls

        //Draw the background
        GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), bg);

        if (char1 != null)
        {
            //convert old coor to new
            int x = (int)(c1x * (Screen.width / 480f));
            int y = (int)(c1y * (Screen.height / 320f)) + (int)(Screen.height * 0.1f);
            
            //Calculate image width and height
            float proportion = (float)char1.width / char1.height;
            int FH = (int)(Screen.height * 0.9f);
            int FW = (int)(FH * proportion);
            
            GUI.DrawTexture(new Rect(x, y, FW, FH), char1);
        }
    }
}
