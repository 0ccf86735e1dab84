/*
 * Loads the story script for the chosen language from Resources and cuts it into chunks of plain
 * text and code. Non-blank lines that do not start with # are joined with spaces, and the result
 * is split on braces. Code chunks keep their leading { so that IsCode can tell them apart, and
 * GetLine strips that brace. process then records each token ending in a colon as a label, mapped
 * to its chunk and token position.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoryFile
{
	private string text;
	private string[] chunks;
	
	public  Dictionary<string, string> labels;
	
	public StoryFile(string textfile)
	{
		
		Debug.Log ("Loadingn story file");
		
		
		// SETLANG writes the chosen story here; a new file holds only the "@START" slot lines.
		string locallang = LocalData.readStringFromFile("lang.txt");
		if (locallang == null || locallang.StartsWith("@START"))
			locallang = string.Empty;
		
		// With no stored choice, the language follows the system language and defaults to English.
		if (locallang == string.Empty)
		{
			locallang = "tsn_en";
			
			if (Application.systemLanguage.ToString() == "Spanish")
			{
				locallang = "tsn_es";
			}
			
			if (Application.systemLanguage.ToString() == "German")
			{
				locallang = "tsn_de";
			}
			
			if (Application.systemLanguage.ToString() == "Japanese")
			{
				locallang = "tsn_jp";
			}
			
			if (Application.systemLanguage.ToString() == "French")
			{
				locallang = "tsn_fr";
			}
		}
		
		TextAsset txt = Resources.Load("0_SRC/"+locallang, typeof(TextAsset)) as TextAsset;
		string line;
		// The loop below reads one line ahead and never processes the last element, so the
		// appended newline keeps the final real line from being lost.
		string[] lines = (txt.text + "\n").Split('\n');
		
		int i=0;
		line = lines[i];
		i++;
		while ((i <lines.Length))
		{
			string line2 = line.Replace(" ",string.Empty);
			if ((line.Length > 0) && (line.Trim().Length>0) && (line2.Length>0) && (line!=" ") && (line!="\r") && (!line.StartsWith("#")))
			{
				text = text + line+" ";
			}
			line = lines[i];
			i++;
		}
		// Each { is tagged with %$% before the split so the brace survives at the start of its
		// code chunk; for example, "Hi {a x:} bye" gives "Hi ", "{a x:" and " bye".
		text = text.Replace("{", "{%$%");
		char[] code = {'{','}'};
		string [] chunks2 = text.Split(code);
		List<string> clist = new List<string>();
		for (i=0;i< chunks2.Length;i++)
		{
			
			if (chunks2[i].Trim().Length > 0)
			{
				chunks2[i] = chunks2[i].Replace("%$%", "{");
				clist.Add(chunks2[i]);
			}
		}
		chunks = clist.ToArray();
		process();
	}
	
	public int getLength()
	{
		return chunks.Length;
	}
	
	public string getLabelAddress(string name)
	{
		
		return labels[name];
	}
	
	public int Length 
	{
		get { return chunks.Length; }
	} 
	
	public string GetLine(int i) 
	{
		if (i < chunks.Length)
			return chunks[i].TrimStart(new char[]{'{'});
		return null; 
	}
	
	public bool IsCode(int i)
	{ 
		if (i>=chunks.Length)
			return false;
		if (chunks[i].StartsWith("{"))
		{
			return true;
		}
		return false;
	}
	
	public void process()
	{
		labels = new Dictionary<string, string>();
		for (int i = 0; i<chunks.Length;i++)
		{
			if (IsCode(i))
			{
				string code = GetLine(i);
				string[] tokens = Forth.SplitProgram(Forth.StripQuotes(code));
				for (int j = 0; j< tokens.Length;j++)
				{
					string token = tokens[j];
					string ending = token.Substring(token.Length-1,1);
					// A lone ":" is not a label. The address is "chunk:token", so "start:" as the
					// third token of chunk 4 maps to "4:2". A repeated label name makes
					// Dictionary.Add throw.
					if (token.Length>1 && ending == ":")
					{
						string reference = i+":"+j;
						string labelname = token.Substring(0,token.Length-1);
						labels.Add(labelname,reference);
					}
				}
			}
			
		}
		
		
	}
	
	
	
	
}
