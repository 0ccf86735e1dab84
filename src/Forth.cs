/*
 * Interprets a small stack-based language whose values are all strings. SplitProgram turns source
 * into tokens and exec walks them: it pushes literals and unknown words, runs built-in words
 * through the overridable NativeWord, and enters words defined with ':' ... ';' through a return
 * stack. When a built-in word sets stop_exec and waitingToResume, exec saves its position as a
 * return-stack frame, and the next exec call resumes from that frame instead of its own tokens,
 * while a halt discards all frames.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Forth
{
	Stack stack;
	Stack<RetStackItem> retStack;
	Stack loopStack;
	string currentWord = string.Empty;

	public Hashtable dictionary;
	Hashtable variables;

	/// <summary>
	/// One set of counters is shared by FOR, NEXT and I.
	/// </summary>
	int loop_start, loop_inc, loop_end, loop_i;

	public bool waitingToResume;
	protected bool stop_exec;
	protected bool halt;
	protected bool endword;
	int word_p;
	string[] words;

    public Forth ()
    {
        init();
        reset();
    }
	public static bool isNumeric (string n)
	{
        double res;
        return double.TryParse(n, out res);
	}

	
	public virtual void init()
	{
		dictionary = new Hashtable ();
		variables = new Hashtable ();
	}
	
	void resetVariables ()
	{
		variables = new Hashtable ();
	}
	
	public void ResetStack ()
	{
		stack = new Stack ();
		retStack = new Stack<RetStackItem>();
		loopStack = new Stack ();
	}
	
	public void reset ()
	{
		ResetStack ();
	}
	
	/// <summary>
	/// Returns the top value as text and discards anything below it, or returns null when the stack
	/// ends empty. If a paused frame is waiting, exec resumes that frame instead of running src.
	/// </summary>
	public string ExecString (string src)
	{

		string[] w = SplitProgram (src);

		exec (w);

        if (stack.Count > 1) Debug.Log("Warning, something is on the stack " + stack);

		if (stack.Count>0)
		{
			string ret=String.Empty+stack.Pop();
            stack = new Stack();
			return ret;
			}
		return null;
	}
	
	bool ExecWord(string word)
	{
		if (dictionary[word]!=null)
		{
			exec ((string[])dictionary[word]);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Called at the ':' token. The next token is the name, and every token after it up to and
	/// including ';' becomes the body: ': GREET "Hi" . ;' stores ["Hi", ., ;], and the trailing ';'
	/// runs as a built-in no-op. Returns the index of ';' so exec's own increment steps past it. A
	/// redefinition replaces the old body.
	/// </summary>
	public int Define(string[] words, int word_p )
	{
		word_p++;

		string word=words[word_p];
		if (word.Length==0) { dbg("Definition error, null name");return word_p; }
		List<string> newword=new List<string>();

		int i=0;
		while (words[word_p] != ";") 
		{
            word_p++;
            newword.Insert(i, words[word_p]);
            i++;
		}

        dictionary[word] = newword.ToArray();
        dbg("Registering -" + word + "- "+word2string(word));
        return word_p;
	}

	public string getvar (string id)
	{
		return (string)variables [id];
	}
	
	public void setvar (string id, string val)
	{
		variables [id] = val;
	}
	
	public string safePop ()
	{
		if (stack.Count > 0)
            return (string)stack.Pop();
		else
			return null;
	}
	
	public void Push (string s)
	{
		stack.Push (s);
	}
	
	public string Pop ()
	{
		return safePop();
	}
	
	public void PushInt (int i)
	{
		stack.Push (String.Empty + i);
	}
	
	/// <summary>
	/// An empty stack reads as 0.
	/// </summary>
	public int PopInt ()
	{
		string r = Pop ();
		
		if (r == null)
			return 0;
		return int.Parse (r);
	}

    public void PushRet (string word, int word_p, string[] words = null)
	{
        RetStackItem r = new RetStackItem(word, word_p, words);
        retStack.Push(r);
	}

	RetStackItem PopRet ()
	{
        if (retStack.Count > 0)
        {
			return retStack.Pop();
        }
		else
			return null;
	}
	
	void Print (string str)
	{
        Debug.Log(str);
	}
	
	void dbg (string str)
	{
        Debug.Log(str);
	}
	
	public string PopString ()
	{
		string r = Pop();
		return StripQuotes (r);
	}

	/// <summary>
	/// Starts one token after word_p and stops at the first match without counting nesting. Returns
	/// words.Length when nothing matches, which ends exec's loop.
	/// </summary>
	public int skipToWord (string word, int word_p, string[] words)
    {
        word_p++;
        while (word_p < words.Length && words[word_p] != word)
        {

            word_p++;
        }
        return word_p;
	}
	
	public int skipToWords (string word1, string word2, int word_p, string[] words)
    {
        word_p++;
        while (word_p < words.Length && words[word_p] != word1 && words[word_p] != word2)
        {

            word_p++;
        } 
        return word_p;
	}

	/// <summary>
	/// Runs w from its first token unless the return stack holds a frame, in which case it resumes
	/// there. A frame with an empty word name carries its own token array; otherwise the body is
	/// looked up by name.
	/// </summary>
	public void exec (string[] w)
	{
		words = w;
		waitingToResume=false;
		stop_exec = false;
		halt = false;
		endword = false;
		word_p = 0;
		currentWord = string.Empty;
		
        
		if (retStack.Count > 0) 
		{
			RetStackItem ri=PopRet();
			
			Debug.Log("Restoring execution "+ri.word+" "+ri.word_p);
			currentWord = ri.word;
			word_p = ri.word_p;
			if (currentWord.Length>0)
				words = (string[])dictionary[currentWord];
			else
			{
				words = ri.words;
			}
		}
        while (word_p < words.Length && !stop_exec)
		{
			string word = words [word_p];

			dbg("EXE "+word);
			if (word != string.Empty && word != "\r" && word != "\n")
			{
			// Order matters. ':' is checked first, then numeric and quoted literals, so a
			// number-like token is never called. Tokens starting with '(' are ignored. Anything
			// else goes to NativeWord, then to the dictionary, and is finally pushed as a plain
			// string, which is how labels and bare names become arguments.
			if (word == ":") { word_p = Define (words,word_p); } else
	        if (isNumeric (word)) { Push (word); } else
			if (word.StartsWith("\"")) { Push (word); } else
			if ( (!word.StartsWith("(")) && (!NativeWord(word)))
			{
				//Exec dictionary words
				if (dictionary[word]!=null)
				{
					// Saves the caller's position. word_p is set to -1 because the increment at
					// the bottom of the loop brings it to 0, the first token of the body.
					PushRet(currentWord, word_p, words);
					word_p=-1;
					words=(string[])dictionary[word];
					Debug.Log("going to "+ word+" "+word2string(word));
				}
				else
				{   //Otherwise, try to push it
					Push(word);
				}
			}

			// After the last token of a body, or at RET, execution returns to the saved frame at
			// the call token, and the bottom increment moves on to the token after the call. A
			// halt suppresses this return.
			if (word_p+1 == words.Length || endword)
			{
				if (!halt) 
				{
					if (retStack.Count > 0) 
					{
						RetStackItem ri=PopRet();
						currentWord=ri.word;
						word_p=ri.word_p;
						if (currentWord.Length==0)
						{
							words = ri.words;
						}
						else
						{
							words = (string[])dictionary[currentWord];
						}
						
						stop_exec=false;
						endword=false;
					}
				}
			}
			}
			
			word_p++;

		}
		// halt drops every saved frame and any pending resume, so a jump never comes back into the
		// code it left.
		if (halt)
		{
			retStack=new Stack<RetStackItem>();
			waitingToResume=false;
		}
		
		// word_p has already been advanced past the pausing word, so the next exec resumes on the
		// token after it: for '"Hi" PRINT NL' it resumes at NL.
		if (waitingToResume) 
		{
			PushRet(currentWord, word_p, words);
		}
		Debug.Log ("Exe end");
	}

	/// <summary>
	/// Returns true when word is built in and has been carried out, and false to let exec try the
	/// dictionary.
	/// </summary>
	protected virtual bool NativeWord (string word)
	{
		string s1, s2="";
		int r;
		int code1,code2;
		bool flag;

		switch (word)
		{
            case ";":
                return true;
			case "DUP":
				s1 = Pop ();
				Push (s1);
				Push (s1);
				break;
			case "2DUP":
				s2 = Pop ();
				s1 = Pop ();
				Push (s1);
				Push (s2);
				Push (s1);
				Push (s2);
				break;
			case "SWAP":
				s1 = Pop ();
				s2 = Pop ();
				Push (s1);
				Push (s2);
				break;
			case "DROP":
				s1 = Pop ();
				break;
            case "PushNEXT":
                word_p++;
                Push(words[word_p]);
                break;
            case ".":
				Print (Pop());
				break;
			case "+":
				r = int.Parse (Pop ()) + int.Parse (Pop ());
				PushInt (r);
				break;
			case "-":
				s2 = Pop ();
				s1 = Pop ();
				r = int.Parse (s1) - int.Parse (s2);
				PushInt (r);
				break;
			case "+1":
				r = int.Parse (Pop ()) + 1;
				PushInt (r);
				break;
			case "-1":
				r = int.Parse (Pop ()) - 1;
				PushInt (r);
				break;
			case "?":
			case "FETCH":
			case "getvar":
				s1 = Pop ();
				Push ((string)variables[s1]);
				break;
			case "!":
			case "STORE":
			case "setvar":
				s1 = Pop ();
				variables [s1] = Pop ();
				break;
			case "+!":
			case "incvar":
				s1 = Pop ();
				variables [s1] = String.Empty + (int.Parse ((string)variables [s1] ?? "0") + int.Parse (Pop ()));
				break;
			case "@":
				break;
			case "setprop":
				break;
			case "getprop":
				break;
			case "NOT":
				s1 = Pop ();
				code1 = (s1 == null) ? 0 : int.Parse (s1);
				if (code1 <= 0 || s1 == null)
					PushInt (1);
				else
					PushInt (0);
				break;
			// An empty stack, zero or a negative value is false. On false, execution jumps to the
			// first THEN or ELSE; landing on ELSE, the loop increment steps past it so the else
			// branch runs. A true branch that reaches ELSE is sent on to THEN.
			case "IF":
                s1 = Pop();
                flag = (s1 == null) || (int.Parse(s1) <= 0);
				if (flag)
                    word_p = skipToWords("THEN","ELSE",word_p, words);
			
				break;
			case "IFNOT":
                s1 = Pop();
                flag = (s1 != null) && (int.Parse(s1) > 0);
				if (flag)
                    word_p = skipToWords("THEN", "ELSE", word_p, words);
				break;
			// The body runs when the two values are equal, and also when either one is missing.
			case "IFEQ":
                s1 = Pop();
				s2 = Pop ();
				Debug.Log("Comparing "+s1+" "+s2);
				if (s1 == null || s2 == null) flag=false;
				else
				flag = int.Parse (s1) != int.Parse (s2);
				if (flag)
                    word_p = skipToWords("THEN", "ELSE", word_p, words);
				break;
			case "IFNEQ":
				flag= (int.Parse (Pop ()) == int.Parse (Pop ()));
				if (flag)
                    word_p = skipToWords("THEN", "ELSE", word_p, words);
				break;
			// The second value is compared with the top: '5 3 IFGR' runs the body, while '3 3
			// IFGR' skips it.
			case "IFGR":
				code2 = PopInt ();
				code1 = PopInt ();
				flag = code1 <= code2;
				if (flag)
                    word_p = skipToWords("THEN", "ELSE", word_p, words);
				break;
			// The body runs when the second value is greater than or equal to the top.
			case "IFLR":
				code2 = PopInt ();
				code1 = PopInt ();
				flag= code1<code2;
				if (flag) 
                    word_p = skipToWords("THEN", "ELSE", word_p, words);
				break;
			case "ELSE":
				word_p = skipToWord("THEN", word_p, words);
				break;
            case "=":
                code2 = PopInt();
                code1 = PopInt();
                PushInt((code1 == code2) ? 1 : 0);
                break;
			case "<>":
				code2 = PopInt ();
				code1 = PopInt ();
				PushInt ((code1 != code2) ? 1 : 0);
				break;
			case ">":
				code2 = PopInt ();
				code1 = PopInt ();
				PushInt ((code1 > code2) ? 1 : 0);
				break;
			case "<":
				code2 = PopInt ();
				code1 = PopInt ();
				PushInt ((code1 < code2) ? 1 : 0);
				break;
			case "<=":
				code2 = PopInt ();
				code1 = PopInt ();
				PushInt ((code1 <= code2) ? 1 : 0);
				break;
			case ">=":
				code2 = PopInt ();
				code1 = PopInt ();
				PushInt ((code1 >= code2) ? 1 : 0);
				break;
			// In a body it returns to the caller; at the top level it ends the line.
			case "RET":
			stop_exec=true;
			endword=true;
				break;
			// BEGIN records its own index. UNTIL jumps back to it while the popped value is
			// missing, zero or negative, and the loop increment then resumes at the token after
			// BEGIN.
			case "BEGIN":
				loopStack.Push (word_p);
				break;
		case "UNTIL":
                s1 = Pop();
                flag = (s1 == null) || (int.Parse(s1) <= 0);
                code1 = (int)loopStack.Pop();
				if (flag)
				{
                    word_p = code1;
					loopStack.Push (code1);
				}
				break;
			case "FOR":
				loop_start = int.Parse (Pop());				
				loop_end = int.Parse (Pop());		
				loop_inc = int.Parse (Pop());
				loop_i=loop_start;
                loopStack.Push(word_p);
				break;
			case "NEXT":
				loop_i += loop_inc;
                code1 = (int)loopStack.Pop();
				if (loop_inc > 0 ? loop_i < loop_end : loop_i > loop_end) 
				{
					word_p=code1;
					loopStack.Push(code1);
				}
				break;
			case "I":
				PushInt(loop_i);
				break;
			case "CASE":
				Debug.Log("CASE");
				break;
			case "ENDCASE":
				Debug.Log("-ENDCASE- "+stack);
				s1=Pop();
				break;
            case "OFANY":
                s1=Pop();
                break;
			// Pops the case value, then the selector. On a mismatch it skips past the next ENDOF
			// and pushes the selector back for the following OF; on a match the body runs, and its
			// ENDOF jumps to ENDCASE.
			case "OF":
				Debug.Log("OF "+stack);
				s1=Pop();
				s2=Pop();
				Debug.Log("V "+s1+" "+s2);
				flag=(int.Parse(s1)!=int.Parse(s2));
                if (flag)
                {
                    word_p = skipToWord("ENDOF", word_p, words);
                    Push(s2);
                }
				break;
			case "ENDOF":
				Debug.Log("ENDOF "+stack);
                word_p = skipToWord("ENDCASE", word_p, words);
				break;
			// Pops an index n and picks the n-th value above the bottom of the stack. It then pops
			// down to and including the START marker and pushes the pick. With only 'START a b c'
			// on the stack, '2 SWITCH' leaves b; this relies on START being the bottom entry.
			case "SWITCH":
				code1=int.Parse(Pop());
				string[] vals= Array.ConvertAll(stack.ToArray(), o => (string)o);
				s2=vals[vals.Length-code1-1];
				do
				{s1=Pop(); }
				while (s1 != "START" && s1 != null);
				Push(s2);

			break;
            case "SPC":
				print ("&nbsp;");
				break;
			case "NL":
				print ("\n");
				break;
			case "img":
				print ("<img src='"+Pop()+"'/>");
				break;
			// Both operands lose their surrounding quotes, so the result is an unquoted string.
			case "+s":
			case "CONCAT":
				s2=StripQuotes(Pop()); 
                s1=StripQuotes(Pop());
				Push(s1+s2);
				break;
			case "NOP":
			case "THEN":
				return true;
			default:
				return false;
		}
		return true;
	}

	public void print (string t)
	{
        Debug.Log(t);
	}

	
	/// <summary>
	/// Null becomes an empty string. Every leading and trailing double quote is removed, not just
	/// one pair.
	/// </summary>
	public static string StripQuotes (string s)
	{
		if (s == null) return string.Empty;
		
		return s.Trim ('\"');
	}
	
	/// <summary>
	/// Splits on spaces and line breaks. A double-quoted run, spaces included, becomes one token
	/// that keeps both quotes, so '"Hello there" PRINT' gives two tokens. Text inside parentheses
	/// is skipped, the closing parenthesis included.
	/// </summary>
	public static string[] SplitProgram (string input)
	{
		List<string> p = new List<string>();
		int ndx = 0;
		string current = string.Empty;
		
		
		for (int i=0; i< input.Length; i++)
		{
			string ch = input.Substring (i, 1);
			
			if (ch == "\"")
			{
				if (current.Length>0)
				{
					p.Insert(ndx,current); current=string.Empty; ndx++;	
				}
				do
				{
					i++;
					current += ch;
					ch=(i < input.Length) ? input.Substring(i,1) : string.Empty;
				}
				while (ch != "\"" && i< input.Length);
				
			}
			if (ch == "(")
			{
				if (current.Length>0)
				{
					p.Insert(ndx,current); current=string.Empty; ndx++;	
				}
				do
				{
					i++;
					ch=(i < input.Length) ? input.Substring(i,1) : string.Empty;
				}
				while (ch != ")" && i< input.Length);
				continue;
			}
			if (ch != " " && ch!= "\r" && ch!= "\n" ) current += ch ; else
			{
				if (current.Length>0)
				{
					p.Insert(ndx,current); current=string.Empty; ndx++;
				}
			}
			
		}
		
		if (current.Length > 0)
		{
			p.Insert(ndx,current);
			}
		
		
		return p.ToArray ();
	}

	public string word2string(string word)
	{
		string r=string.Empty;
		string[] w=(string[])dictionary[word];
		for (int i=0; i<w.Length; i++)
		{
			r+= w[i] + " ";
		}

		return r;
	}
}

/// <summary>
/// A saved position. With an empty word, words is the token array to resume in; otherwise exec
/// re-fetches the named dictionary body.
/// </summary>
class RetStackItem
{
    public int word_p;
    public string word;
    public string[] words;

    public RetStackItem(string w, int wp, string[] ws=null)
	{
		word_p = wp;
		word = w;
        words = ws;
    }
}
