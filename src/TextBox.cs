/*
 * Shows one block of story text in a box near the bottom of the screen, with an optional name
 * plate, a fast-forward button and a wallet button that asks Main for the menu. ShowText stores
 * the text and sets calcText. The next OnGUI wraps the text to the box width and starts
 * AnimateText, which types it out one character at a time in pages of MaxLines lines and waits for
 * a tap between pages and at the end. It then disables the component, clears working and calls
 * OnFinish. Disabling a component does not stop its coroutines, so AnimateText checks enabled
 * itself and waits while the box is disabled.
 */
using UnityEngine;
using System.Collections;

public class TextBox : BasicUI
{
	private string str;
	
	public Texture2D box;
	public Texture2D namebox;
	public GUISkin skin;
	
	public bool callMainMenu = false;
	
	public bool working = false;
	public string  [] text;
	
	public Texture2D ffTexture;
	public Texture2D walletTexture;
	
	private float boxw;
	private float boxh;
	
	public bool pressed=false;
	private bool waitingPress=false;
	private bool fast=false;
	public bool fastFordward=false;

	public string Name
	{
		set; get;
	}

	public int TextColor
	{
		set; get;
	}

	public delegate void OnFinishType();
	public OnFinishType OnFinish;

	public string originalText = string.Empty;
	public int MaxLines = 3;
	
	bool calcText = false;
	public bool wrapByLetter = false;


	public float wprop =.8f;
	public float hprop =.3f;
	// Use this for initialization
	void Start ()
	{
		UpdateProportions();
		enabled=false;
		working=false;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	public void UpdateProportions()
	{
		boxw =  originalWidth*wprop;
		boxh = originalHeight*hprop;
	}
	
	public void ShowText(string t, OnFinishType _OnFinish = null)
	{
		// Stops an animation left from earlier text so that two coroutines do not write str at the
		// same time.
		StopAllCoroutines();
		UpdateProportions();
		enabled = true;
		// Line breaks become spaces; forced breaks use the @r token, which WordWrap handles.
		originalText = t.Replace("\n"," ");
		originalText = originalText.Replace("\r"," ");
		calcText = true;
		OnFinish = _OnFinish;
		working = true;
		str = string.Empty;
	}
	
	private void OnGUI()
	{	
				
		startUI();
		
		GUI.skin = skin;
		GUI.depth = 0;
		
		if (calcText)
		{
			StopCoroutine("AnimateText");
			UpdateProportions();
			calcText = false;
			
			
			// The wrap width is the box width less 80 units of padding.
			text = WordWrap(originalText,(int)boxw-80);
			
			
			str = string.Empty;
			
			StartCoroutine("AnimateText");
		}
		
		
		float rw = 90;
		float rh = 90;
		
		if (GUI.Button(new Rect(originalWidth-rw*2.0f,10,rw,rh),ffTexture))
		{
			fastFordward = true;
		}
		
		
		if (GUI.Button(new Rect(originalWidth-rw*3.5f,10,rw,rh),walletTexture))
		{
			callMainMenu = true;
		}
		
		
		// While waitingPress is set, a tap below the top strip sets pressed for AnimateText;
		// otherwise a tap sets fast, which removes the per-letter delay for the rest of the page.
		if (waitingPress)
		{
			if (GUI.Button(new Rect(0,rh,originalWidth,originalHeight),string.Empty))
			{
				if (waitingPress)
				pressed = true;
				waitingPress = false;
			}
		}
		else
		{
		if (GUI.Button(new Rect(0,0,originalWidth,originalHeight),string.Empty))
		{
			fast = true;
		}
		}
		
		
		float ww = skin.GetStyle("Label").CalcSize(new GUIContent(Name)).x;
		
		float nw = ww+40;
		float nh = boxh*.3f;
		GUI.BeginGroup (new Rect(originalWidth/2-boxw/2,originalHeight-(boxh)-10,boxw,boxh));

		if (box!=null)
		{
		GUI.color = new Color(1.0f,1.0f,1.0f,0.8f);
		GUI.DrawTexture(new Rect(0,0,boxw,boxh),box,ScaleMode.StretchToFill,true);
		// TextColor is packed as 0xRRGGBB; for example, 0xFF8000 gives r=255, g=128, b=0. The text
		// is drawn twice, first in black one pixel lower and to the right, as a shadow.
		byte r = (byte)((TextColor >> 16) & 0xFF);
		byte g = (byte)((TextColor >> 8) & 0xFF);
		byte b = (byte)(TextColor  & 0xFF);
				
		GUI.skin.label.normal.textColor = new Color32(0x00, 0x00, 0x00, 0xFF);
		GUI.Label (new Rect(31,31, boxw-30, boxh)
		, str);

		GUI.skin.label.normal.textColor = new Color32(r, g, b, 0xFF);
		GUI.Label (new Rect(30,30, boxw-30, boxh)
		, str);
		}
		GUI.EndGroup();
		
		if (Name!=null && Name != string.Empty)
		{
			
			// The name plate sits just above the box, right-aligned to its edge, and is 40 units
			// wider than the name.
			GUI.BeginGroup (new Rect(originalWidth/2+boxw/2-nw,originalHeight-(boxh)-10-nh-10,nw,nh));
			GUI.DrawTexture(new Rect(0,0,nw,nh),namebox,ScaleMode.StretchToFill,true);
			byte r = (byte)((TextColor >> 16) & 0xFF);
			byte g = (byte)((TextColor >> 8) & 0xFF);
			byte b = (byte)(TextColor  & 0xFF);
			
			GUI.skin.label.normal.textColor = new Color32(r, g, b, 0xFF);
			
			float hh = skin.GetStyle("Label").CalcSize(new GUIContent(Name)).y;
			
			GUI.Label (new Rect(nw/2-ww/2-1,nh/2-hh/2,nw,nh)
			           	, Name);
			GUI.EndGroup();
			
		}
		
		endUI();
	}
	
	public void WaitForPress()
	{
		pressed = false;
		waitingPress = true;
	}
	
	IEnumerator AnimateText()
	{	
		int i = 0;
		str = string.Empty;
		int linenum=0;
		
		
		fast = false;
		
		
		for (linenum=0;linenum< text.Length;linenum++)
		{
			
			if (((linenum % MaxLines) == 0)&& (linenum>0))
			{
				fast = false;
				if (!fastFordward)
				{
				while ((!pressed) || (!enabled))
				{
					WaitForPress();
					yield return  new WaitForSeconds(0.05f);
				}
				pressed = false;
				}
				
			}
			if (((linenum % MaxLines) == 0))
			{	
				str = string.Empty;
				
			}
			
			string strComplete = text[linenum];
			
			while(i < strComplete.Length)
			{
				while (!enabled)
				{
					yield return  new WaitForSeconds(0.05f);
				}
				str += strComplete[i++];
				// The 0.005 s delay per character is skipped once a tap has set fast or while
				// fastFordward is on.
				if ((!fast)&& (!fastFordward) && (enabled))
					yield return  new WaitForSeconds(0.005f);
			}
			
			str += "\n";
			i = 0;
			
		}
		
		// After the last line, a final press is needed unless fast-forward is on; a press is
		// discarded while the component is disabled.
		if (!fastFordward)
		{
		while (!enabled)
		{
			yield return  new WaitForSeconds(0.05f);
		}
		
		while ((!pressed && !fastFordward) || (!enabled))
		{
			WaitForPress();
			yield return  new WaitForSeconds(0.05f);
			
			if (!enabled)
			{
				pressed = false;
			}
		}
		pressed = false;
		
		}
		
		// working is cleared before OnFinish runs, so Main.systemCodeFinished sees no text
		// pending.
		enabled = false;
		working = false;
		if (OnFinish!=null)
		{
			OnFinish();
		}
	}
	
	public string[] WordWrap(string sentence,int length)
	{
		// Word mode splits on spaces and starts a new line at an @r token or when adding the next
		// word would reach the width. Letter mode does the same per character, treating "@"
		// followed by "r" as a break and skipping the r.
		if (!wrapByLetter)
		{
			string[] sentenceParts = sentence.Split(' ');
			
			
			
			var outputLines = new System.Collections.Generic.List<string>();
			string sentenceSoFar = string.Empty;
			
			foreach (string word in sentenceParts)
			{
				
				
				// "a @r b" gives the lines "a" and "b". A first word that is too wide on its own
				// is preceded by an empty line.
				if ( word == "@r" ||	skin.GetStyle("Label").CalcSize(new GUIContent(sentenceSoFar + " " + word)).x >= length )
				{
					outputLines.Add(sentenceSoFar);
					if (word!="@r")
					{
						sentenceSoFar = word;
					}
					else
					{
						sentenceSoFar = string.Empty;
					}
				}
				else
					sentenceSoFar += string.IsNullOrEmpty(sentenceSoFar) ? word : " " + word;
			}
			
			Debug.Log("Adding " + sentenceSoFar);
			outputLines.Add(sentenceSoFar);
			return outputLines.ToArray();
		}
		else
		{
			
			
			
			var outputLines = new System.Collections.Generic.List<string>();
			string sentenceSoFar = string.Empty;
			
			for (int i=0;i<sentence.Length;i++)
			{
				string word = string.Empty+sentence[i];
				string wordn =  ((i<sentence.Length-1)?string.Empty+sentence[i+1]:string.Empty);
				
				if ( (word == "@" && wordn == "r") ||	skin.GetStyle("Label").CalcSize(new GUIContent(sentenceSoFar + string.Empty + word)).x >= length )
				{
					outputLines.Add(sentenceSoFar);
					if (!(word=="@" && wordn=="r"))
					{
						sentenceSoFar = word;
					}
					else
					{
						sentenceSoFar = string.Empty;
						i++;
					}
				}
				else
					sentenceSoFar += word;
			}
			
			Debug.Log("Adding " + sentenceSoFar);
			outputLines.Add(sentenceSoFar);
			return outputLines.ToArray();
			
			
		}
		
	}
	
}
