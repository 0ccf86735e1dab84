/*
 * Hosts the story virtual machine and passes its requests on to the UI components attached to the
 * Main Camera object. Start stores this instance in the static m and sets up the components and
 * the VM, and the first Update starts execution. Text, fade and touch-wait calls hand over
 * continueExecution as their completion callback, so the VM resumes only after that step has
 * finished. Menus resume instead through ReturnFromMenu with the chosen index. While menuMode is
 * set, continueExecution ignores completion callbacks, so nothing can advance the VM past an open
 * menu.
 */
using UnityEngine;

public class Main : MonoBehaviour, IGameFacade
{
	StoryFile story;
	M8VirtualMachine vm;
	WaitTouch wt;
	Menu mn;
	BitmapLayer bl;
	TextBox tb;
	FadeOut fo;
	SNSMenu sm;
	public static Main m;
	
	bool menuMode;
	
	bool startVM;
	
	void Start ()
	{
		m = this;
		DoStart();
	}

	public void DoStart()
	{
		Debug.Log ("DoStart");
		// Components are looked up only on the first call; later calls to DoStart reuse them and
		// only rebuild the story and the VM.
		if (wt == null)
		{
			wt = GameObject.Find("Main Camera").GetComponent("WaitTouch") as WaitTouch;
			mn = GameObject.Find("Main Camera").GetComponent("Menu") as Menu;
			bl = GameObject.Find("Main Camera").GetComponent("BitmapLayer") as BitmapLayer;
			tb = GameObject.Find("Main Camera").GetComponent("TextBox") as TextBox;
			fo = GameObject.Find("Main Camera").GetComponent("FadeOut") as FadeOut;
			sm = GameObject.Find("Main Camera").GetComponent("SNSMenu") as SNSMenu;
		}
		
		wt.enabled=false;
		sm.enabled = false;
		story = new StoryFile(Application.dataPath + "/Resources/0_SRC/tsn_en.txt");
		vm = new M8VirtualMachine(story,this);
	}
	
	public void systemCodeFinished()
	{
		// Turns text box updates back on only if a text was still in progress when the system code
		// began, and clears pressed so an earlier press does not advance that text.
		if (tb.working)
		{
			tb.pressed = false;
			tb.enabled=true;
		}

	}	
	
	public void GoToPoint(int addr)
	{
		Debug.Log ("Going to point "+addr);
		vm.PC=addr;
		vm.restoring=true;
		SetCharName(string.Empty);
		tb.working=false;
		tb.enabled=false;
	}

	
	// Update is called once per frame
	void Update () {
		// TextBox sets callMainMenu when its wallet button is pressed; text updates stop before
		// the VM runs the POPUPMENU system code.
		if (tb.callMainMenu)
		{
			tb.callMainMenu=false;
			tb.enabled=false;
			vm.executeSystemCode("POPUPMENU");
		}
		// startVM makes this a one-time start on the first frame, after Start has created the VM.
		if (!startVM)
		{
			startVM=true;
			vm.continueExecution();	
		}
	}
	
	private void gotoToLabel(string label)
	{
		SetCharName(string.Empty);
		tb.enabled=false;
		fo.enabled=false;
		tb.working = false;
		// In system mode the jump happens at once; otherwise the label is only pushed onto
		// vm.forth.
		if (vm.systemMode)
		{
		vm.restoring=true;
		vm.systemMode = false;
		vm.GotoAddress(label);
		}
		else
		{
		vm.forth.Push(label);
		}
	}


	public void ShowText(string text)
	{
		tb.ShowText( text, new TextBox.OnFinishType(continueExecution));
	}

	public void ShowMenu(string[] options)
	{
		tb.fastFordward = false;
		tb.enabled = false; // stop updating	
		menuMode = true;
		mn.ShowMenu(options,new Menu.OnFinishType(ReturnFromMenu));
	}

	public void ReturnFromMenu(int i)
	{
		menuMode=false;
		vm.returnFromMenu(i);
	}

	public void SetCharName(string name)
	{
		tb.Name = name;
	}
	
	public void SetTextColor (int color)
	{
		tb.TextColor = color;
	}
	
	public void Save(int slot, string data)
	{
		LocalData.saveGame(data, slot);
	}
	
	public void Load(int slot)
	{
		string text = LocalData.loadGame(slot);
		// A missing or empty slot starts the story again from @START.
		if (text!=null && text!=string.Empty)
		{
			gotoToLabel(text);
			
		}
		else
		{
			gotoToLabel("@START");
		}
	}
	
	
	public void ResetGame()
	{
	}



	public void SetBkg(string name)
	{
		bl.SetBkg(name);
	}

	public void ShowCharInPosition(string imgname, int x, int y)
	{
		bl.SetChar(imgname, x,y);
	}

	public void HideChar()
	{
		bl.SetChar(null, 0,0);
	}

	public bool FadeIn(int speed)
	{
		tb.fastFordward = false;
		HideChar();
		// Returns false without starting a second fade while one is still running, and the VM is
		// not resumed in that case.
		if (fo.isFading())
		{
			return false;
		}
		fo.DoFadeIn(speed,new FadeOut.OnEndFade(continueExecution));
		return true;
	}
	
	public bool FadeOut(int speed)
	{
		tb.fastFordward = false;
		HideChar();
		if (fo.isFading())
		{
			return false;	
		}
		
		fo.DoFadeOut(speed,new FadeOut.OnEndFade(continueExecution));
		return true;
	}


	public void WaitTouch()
	{
		wt.DoWaitTouch( new WaitTouch.OnFinishType (continueExecution));
		tb.fastFordward = false;
	}

	public void SetMenuStyle(string sprite, string selectedSprite, int transparency)
	{
		mn.SetButtons(sprite, selectedSprite);
	}
	
	
	public void ShowLinks()
	{
		sm.ShowSNSButtons();	
	}
	
	public void HideLinks()
	{
		sm.HideSNSButtons();	
	}
	
	public void ClearAll()
	{
		vm.clearText();
		HideChar();
		SetCharName(string.Empty);
	}
	
	public void continueExecution()
	{
		if (menuMode)
		{
			return;
		}
		
		vm.continueExecution();
	}
	
	public void SetWrapByLetter(bool wrapByLetter)
	{
		tb.wrapByLetter = wrapByLetter;
	}

	public void ShowAds(bool showads)
	{
	}
	

	
	public void Quit()
	{
		Application.Quit ();
	}
	

	
	
}
