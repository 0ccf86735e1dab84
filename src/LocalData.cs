/*
 * Keeps save slots as the lines of one text file, savegame.txt, in a per-platform folder. saveGame
 * and loadGame replace or read a single line by index through the string read and write helpers.
 * pathForDocumentsFile resolves the folder and creates the file with eight "@START" lines when it
 * is absent.
 */
using System;
using System.IO;
using UnityEngine;

public class LocalData
{
    static string filename = "savegame.txt";
    
    public LocalData ()
    {
        
    }

    /// <summary>
    /// Rewrites the whole file with one line replaced. slot indexes the newline-split lines, so
    /// slot 3 is the fourth line.
    /// </summary>
    public static void saveGame (string data, int slot)
    {
        string contents = readStringFromFile (filename);
        string[] saveFiles = contents.Split ('\n');
        
        saveFiles [slot] = data;
        string newcontent = String.Empty;
        
        for (int i=0; i<saveFiles.Length; i++)
            newcontent += (i > 0 ? "\n" : String.Empty) + saveFiles [i];

        writeStringToFile (newcontent, filename);
    }
    
    public static string loadGame (int slot)
    {
        string content = readStringFromFile (filename);
        string[] files = content.Split ('\n');
        
        // Trim removes a trailing '\r' or spaces left around the line by the split.
        return files [slot].Trim ();
    }


    public static void writeStringToFile (string str, string filename)
    {
        //Saves string to local file:
        
        string path = pathForDocumentsFile (filename);
        // FileMode.Create truncates an existing file, so str replaces all previous contents.
        FileStream file = new FileStream (path, FileMode.Create, FileAccess.Write);
        StreamWriter sw = new StreamWriter (file);
        sw.Write (str);
        sw.Close ();
        file.Close ();
    }
    
    public static string readStringFromFile (string filename)
    {
        //Read string from local file:
        string r = null;
        try
        {
            string path = pathForDocumentsFile (filename);
            if (File.Exists (path))
            {
                FileStream file = new FileStream (path, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader (file);
                r = sr.ReadToEnd ();
                sr.Close ();
                file.Close ();
                return r;
            }

        }
        
        catch (Exception)
        {
            Debug.LogError ("Cant read file " + filename);
            return null;
            
        }
        
        // This default is used only when the file is absent at the check; pathForDocumentsFile has
        // just created the file if it was missing.
        return "@START\n@START\n@START\n@START\n@START\n@START\n@START";
    }
    
    
    public static string pathForDocumentsFile (string filename)
    {
        string realpath;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            //ios
            string path = Environment.GetFolderPath (Environment.SpecialFolder.Personal);
            realpath = Path.Combine (path, filename);

        } else if (Application.platform == RuntimePlatform.Android)
        {
            //Android
            
            string path = Application.persistentDataPath;
            // Keeps everything before the last '/', so the file sits in the parent directory of
            // persistentDataPath.
            path = path.Substring (0, path.LastIndexOf ('/'));
            realpath = Path.Combine (path, filename);
            Debug.LogError ("Path is " + realpath);
            
        } else
        {
            //PC
            string path = Application.persistentDataPath;
            path = path.Substring (0, path.LastIndexOf ('/'));
            realpath = Path.Combine (path, filename);
            Debug.LogError ("Path app is " + realpath);
        }
            
        // Creating the file here means every caller, readers included, finds it present with eight
        // slot lines.
        if (!System.IO.File.Exists (realpath))
        {
            //Create a file with empty slots
            FileStream textFile = new FileStream (realpath, FileMode.Create);
            StreamWriter sw = new StreamWriter (textFile);
            for (int i=0; i<8; i++)
                sw.WriteLine ("@START");
            sw.Close ();
            textFile.Close ();
        }
            
        return realpath;
    }
}
