/*
 * Steps through a story file line by line: code lines go to one interpreter, text lines go
 * straight to the screen, and it stops at each line shown or each pause. A second interpreter runs
 * system commands against the same dictionary, with its own stack. Menus and other waits resume
 * through returnFromMenu or continueExecution, which re-run the paused line so the saved return
 * frame picks up after the pausing word.
 */
using UnityEngine;

public class M8VirtualMachine
{
    public bool restoring = false;
    StoryFile code;
    public int PC;
    IGameFacade game;

    public M8Forth forth, systemForth;
    string currentText;

    string systemCom;
    public bool systemMode;

    public M8VirtualMachine (StoryFile _st, IGameFacade _game)
    {
        code = _st;
        game = _game;
        PC = 0;
        currentText = string.Empty;
        systemMode = false;

        systemForth = new M8Forth (game);
        forth = new M8Forth (game);
        systemForth.isSystem = true;
    }

    public void executeSystemCode (string src)
    {
        systemCom = src;
        systemMode = true;
        systemForth.ResetStack ();
        // This is the same Hashtable object, so words defined by either interpreter are visible to
        // both.
        systemForth.dictionary = forth.dictionary;
        systemForth.last_cp = forth.last_cp;
        systemForth.game = game;
        systemForth.currentBlock = forth.currentBlock;
        systemForth.gotoAddr = null;

        systemForth.ExecString (systemCom);

        if (!systemForth.waitingToResume)
        {
            systemMode = false;
            game.systemCodeFinished();
            Debug.Log ("------FINISH SYSTEM A");
        }

    }

    public void continueExecution ()
    {
        forth.game = game;
        forth.gotoAddr = null;

        if (systemMode)
        {
            // Re-running the same command resumes from the frame saved at the pause.
            systemForth.ExecString (systemCom);
            if (systemForth.waitingToResume)
            { Debug.Log ("Returning"); return; }
            
            systemMode = false;
            systemForth.gotoAddr = null;
            Debug.Log ("------FINISH SYSTEM B");

            // After a restore, the story stack is reset and execution falls through into the story
            // loop; otherwise control returns to the game.
            if (!restoring)
            {
                game.systemCodeFinished();
                return;
            } else
            {
                restoring = false;
                forth.ResetStack ();
                game.systemCodeFinished();
            }
        }
        
        if (PC >= code.Length)
        {
            Debug.Log ("********** END OF CODE!!!!!!***************");
            //Finish the game
            return;
        }
        
        bool paused = false;
        while (!paused)
        {
            //Execute a line
            string currentLine = code.GetLine (PC);
            Debug.Log (PC + " " + currentLine);
            
            if (code.IsCode (PC))
            {
                forth.ExecString (currentLine);
                
                if (forth.gotoAddr != null)
                {
                    GotoAddress (forth.gotoAddr);
                    // GotoAddress has set PC to the target line. This cancels the PC++ below so
                    // that line runs next, resuming at the saved token.
                    PC--;
                }

                if (forth.waitingToResume)
                {
                    // Keeps PC on the paused line so the next call re-executes it and exec resumes
                    // from its saved frame.
                    PC--;
                    paused = true;
                } 
            } else
            {
                // Text gathered by '.' in earlier code lines is shown as a prefix to this line.
                if (forth.currentString.Length > 0)
                {
                    forth.currentString += currentLine;
                    game.ShowText (forth.currentString);
                    forth.currentString = string.Empty;
                } else
                {
                    game.ShowText (currentLine);
                }
                        
                paused = true;
            }

            PC++;
            if (PC >= code.Length)
            {
                Debug.Log (" **** --- Code END ---- ****");
                return;
            }
        }
    }
    
    
    public void GotoAddress (string _addr)
    {
        string addr;
        if (_addr == null || _addr == string.Empty)
            addr = "@GAMESTART";
        else
            addr = _addr;


        string r = code.getLabelAddress (addr);
        string[] l = r.Split (':');
        forth.gotoAddr = null;
        
        
        Debug.Log ("Jumping to " + r);
        
        PC = System.Convert.ToInt32 (l [0]);
        // This frame is pushed after exec has returned, so the halt that cleared the return stack
        // cannot discard it.
        forth.PushRet (string.Empty, System.Convert.ToInt32 (l [1]), Forth.SplitProgram (code.GetLine (PC)));
    }
    

    public void returnFromMenu (int option)
    {
        Debug.Log ("Pushing " + option + " " + systemMode);
        // The index goes to whichever interpreter is paused, where the resumed code finds it on
        // top of the stack.
        if (systemMode)
            systemForth.PushInt (option);
        else
            forth.PushInt (option);
        
        continueExecution ();
    }
    
    public void clearText ()
    {
        forth.currentString = string.Empty;
    }
}
