/*
 * Extends the interpreter with story words that drive an IGameFacade: text, backgrounds,
 * characters, menus, jumps, checkpoints, save slots and ads. Words that wait for the player set
 * stop_exec and waitingToResume so the caller can resume later. Jumps store a label in gotoAddr
 * and usually set halt for the caller to act on. Text from '.' accumulates in currentString until
 * PRINT or a text line shows it, and tokens ending in ':' mark the current block, which
 * checkpoints record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class M8Forth:Forth
{
    public string currentString = String.Empty;
    List<string> options, labels;

    public string gotoAddr;
    public bool isSystem;
    public IGameFacade game;
    /// <summary>
    /// Holds the label of the last block marker that ran; CP copies it into last_cp.
    /// </summary>
    public string currentBlock;
    public string last_cp;
    
    public M8Forth(IGameFacade _game)
    {
        game = _game;
    }
    
    public override void init()
    {
        base.init();
        options = new List<string>();
        labels = new List<string>();
        isSystem = false;
        gotoAddr = null;
        last_cp = "@START";
        currentBlock = String.Empty;
    }

    protected override bool NativeWord (string word)
    {

        string st;

        string label;
        string opt;
        int i, code1;

        switch (word)
        {
            // Unlike the base word, this appends to the pending text instead of logging.
            case ".":
                st = Pop ();
                currentString += st;
                return true;
            case "SETBKG":
                st = Pop ();
                game.SetBkg (st);
                return true;
            // Pops the name, then y, then x, so scripts push 'x y name SETCHAR'.
            case "SETCHAR":
                st = Pop ();
                code1 = PopInt ();         
                i = PopInt ();
                game.ShowCharInPosition (st, i, code1);
                return true;
            case "SETCOLOR":
                st = Pop ();                
                // Skips the first character and parses the rest as hex: '#FF8000' gives 16744448.
                code1 = Convert.ToInt32 (st.Substring (1), 16);
                game.SetTextColor (code1);
                return true;
            case "HIDECHAR":
                game.HideChar ();
                return true;
            case "SETNAME":
                st = StripQuotes (Pop ());
                game.SetCharName (st);
                return true;
            // Pauses only when game.FadeIn returns true.
            case "FADEIN":
                i = PopInt ();
                if (game.FadeIn (i))
                {
                    stop_exec = true;
                    waitingToResume = true;
                }
                return true;
            case "FADEOUT":
                i = PopInt ();
           
                if (game.FadeOut (i))
                {
                    stop_exec = true;
                    waitingToResume = true;
                }
                return true;
            case "WAITTOUCH":
                game.WaitTouch ();
                stop_exec = true;
                waitingToResume = true;
                return true;
            // Records the current block as the checkpoint and saves it into slot 3 at once.
            case "CP":
                if (currentBlock != null && currentBlock.Length>0)
                {
                    last_cp = currentBlock;
                    Debug.Log ("************************ Control point is " + last_cp);
                    //NOTE: With each cp we'll "autosave" in the 3rd place 
                    game.Save (3,last_cp);
                }
                return true;
                
            // halt clears the return stack so no paused frame survives the jump. The caller reads
            // gotoAddr after exec returns.
            case "GOTO":
                gotoAddr = Pop ();

                stop_exec = true;
                halt = true; //so the stack isn't garbled
                return true;
            case "GOTOCP":
                gotoAddr = Pop ();
                stop_exec = true;
                halt = true;
                return true;
            // Sets halt without stop_exec, so the remaining tokens of the line still run.
            case "GOTOADDR":
                code1 = PopInt ();
                game.GoToPoint (code1);
                halt = true; 
                return true;
            case "GOTOLASTCP":
                Debug.Log ("*****************************************************");
                //NOTE: When we load a point, the last thing we be loaded will be the first (3rd) place

                game.Load (3);
                
                // Both branches take the jump target from the top of the stack after the load. The
                // system interpreter halts and keeps running its line, while the story interpreter
                // stops at once.
                if (isSystem)
                {
                    gotoAddr = Pop ();
                    halt = true;
                } else
                {
                    gotoAddr = Pop ();
                    stop_exec = true;
                    
                    //manually continue execution
                }
                return true;
            // The popped value is appended, the whole pending text is shown without quotes, and
            // the buffer is cleared before pausing.
            case "PRINT":
                st = Pop ();
                currentString += st;

                game.ShowText (StripQuotes (currentString));
                currentString = String.Empty;
                stop_exec = true;
                waitingToResume = true;
                return true;
            case "SAVE":
                if (last_cp != null)
                {
                    i = PopInt ();
                    game.Save (i, last_cp);
                }

                return true;
            case "LOAD":
                i = PopInt ();
                game.Load (i);
                gotoAddr = Pop ();
                Debug.Log ("Going to " + gotoAddr + " A");
                halt = true;
                stop_exec = true;

                return true;
            // Pops options down to the START marker or an empty stack. Because the last value
            // pushed is popped first, 'START "A" "B" MENU' lists B before A. The chosen index is
            // pushed back by the caller when execution resumes.
            case "MENU":
                //Create new menu
                opt = Pop ();
                i = 0;

                options.Clear ();
                labels.Clear ();
                while (opt != null && opt != "START")
                {
                    options.Insert (i, StripQuotes (opt));

                    i++;
                    opt = Pop ();
                }
                game.ShowMenu (options.ToArray ());
                
                waitingToResume = true;
                stop_exec = true;
                return true;
            // Pops text and label in pairs, so scripts push 'START label1 "text1" label2 "text2"
            // AUTOMENU'. labels stays parallel to options for AUTOGOTO.
            case "AUTOMENU":
                game.HideChar ();
                opt = PopString ();
                label = (opt == "START") ? null : Pop ();
                i = 0;
                options.Clear ();
                labels.Clear ();
                while (opt != null && opt != "START")
                {
                    options.Insert (i, StripQuotes (opt));
                    labels.Insert (i, label);
               
                    i++;
                    opt = PopString ();
                    label = (opt == "START") ? null : Pop ();
                }
                game.ShowMenu (options.ToArray ());
           
                waitingToResume = true;
                stop_exec = true;
                return true;
            case "AUTOGOTO":
                // Uses the menu index on top of the stack to choose the stored label. It clears
                // any pending resume so the jump replaces the paused menu.
                gotoAddr = labels [PopInt ()];
                waitingToResume = false;
                stop_exec = true;
                halt = true;
                return true;
            case "SETMENU":
                // Pops the sprite, then the selected sprite, then the transparency, so the
                // transparency is pushed first.
                string sprite = Pop ();
                string selectedSprite = Pop ();
                int transparency = PopInt ();
                game.SetMenuStyle (sprite, selectedSprite, transparency);
                return true;
            case "SHOWLINKS":
                game.ShowLinks ();
                return true;
            case "HIDELINKS":
                game.HideLinks ();
                return true;
            case "GC":
                return true;
            case "CLEARALL":
                game.ClearAll ();
                return true;
            case "SHOWADS":
                game.ShowAds(true);
                return true;
            case "HIDEADS":
                game.ShowAds(false);
                return true;
            case "WRAPBYLETTER":
                game.SetWrapByLetter(true);
                return true;
            case "WRAPBYWORD":
                game.SetWrapByLetter(false);
                return true;
            case "QUITGAME":
                Debug.Log("QUIT***************");
                game.Quit ();
                return true;
            case "SETLANG":
                st = Pop ();
                // pathForDocumentsFile already returns a full path, and the second resolution
                // inside writeStringToFile keeps it, because Path.Combine returns a rooted second
                // argument unchanged.
                LocalData.writeStringToFile(st, LocalData.pathForDocumentsFile("lang.txt"));
                Main.m.DoStart();
                return true;
		}
		// Checked only after the switch, so a listed word is never taken as a block marker:
		// 'intro:' sets currentBlock to 'intro'.
		if (word.EndsWith (":"))
		{
			currentBlock=word.Substring (0, word.Length-1);
			Debug.Log ("Current block is "+currentBlock);

			return true;
		} 
        return base.NativeWord (word);
    }

}
