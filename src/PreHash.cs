/*
 * Compares MD5 hashes of the game's managed assemblies with a stored value and quits on a
 * mismatch. Check picks the data folder for the platform. DoAllMD joins the hash strings of four
 * assembly files in a fixed order. DoMd hashes one whole file and returns an empty string when it
 * is missing.
 */
using UnityEngine;
using System.IO;
using System.Security;
using System.Security.Cryptography;

public class PreHash : MonoBehaviour {

    public static void Check()
    {
		string path = "Crash Drive 2_Data/Managed/";

        if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            path = "Crash Drive 2.app/Contents/Data/Managed/";
        }

        string all = DoAllMD(path);

        // The comparison is exact, so ID.txt must hold only the joined hashes with no extra
        // whitespace. The path is relative to the working directory.
        string crc = File.ReadAllText(path + "ID.txt");
        if (all != crc)
        {
            Debug.Log(" INV FILE ");
            Application.Quit();
        }
    }

    public static string DoAllMD(string path)
    {
        string endMD = string.Empty;

        endMD += DoMd(path, "Assembly-CSharp.dll");
        endMD += DoMd(path, "Assembly-CSharp-firstpass.dll");
        endMD += DoMd(path,"Assembly-UnityScript.dll");
        endMD += DoMd(path, "Assembly-UnityScript-firstpass.dll");
        return endMD;
    }

    static string DoMd(string path, string f)
    {
        if (!File.Exists(path + f))
            return string.Empty;
        
        FileStream check = File.OpenRead(path + f);
        byte[] buffer = new byte[check.Length];

        check.Read(buffer, 0, (int)check.Length);
        check.Close();

        return MD5Core.GetHashString(buffer);
    }
}
