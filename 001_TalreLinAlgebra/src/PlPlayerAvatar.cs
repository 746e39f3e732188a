/*
 * Holds a player's name and avatar number, and derives from them the avatar texture paths and the
 * save file name "name_number.txt". It converts to and from a two-entry dictionary and can rebuild
 * itself from a file path. Every path in goes through SetNameAndTextureChoice, which keeps the
 * texture names in step with the number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlPlayerAvatar 
{
	public string m_Name = "new";
	public string m_TexName = "Images/Avatars/avata1";
	public string m_TexIntroName = "Images/IntroDB2/Avatars/avata1";
	public int m_TexNum = 1;

    public static int GetNbTexture()
    {
        return 26;
    }

    public static string GetTextureName(int which)
    {
        // Wraps any number into 1..26; adding 2600, a multiple of 26, keeps the remainder
        // non-negative for inputs down to -2599. Example: 27 gives (2626 % 26) + 1 = 1, and 0
        // gives 2599 % 26 + 1 = 26.
        return "Images/Avatars/avata" + ((((which + 2600) - 1) % 26) + 1);
    }

    public static string GetTextureIntroName(int which)
    {
        return "Images/IntroDB2/Avatars/avata" + ((((which + 2600) - 1) % 26) + 1);
    }

    public string GetFileName()
    {
        return GetFileName(m_Name, m_TexNum);
    }

    public static string GetFileName(string _Name, int _TexNum)
    {
        return _Name + "_" + _TexNum + ".txt";
    }

    /// <summary>
    /// m_TexNum keeps the raw number while the texture names use the wrapped one, so the file name
    /// can differ from the texture index.
    /// </summary>
    public void SetNameAndTextureChoice(string _Name, int _TexNum)
    {
        m_Name = _Name;
        m_TexNum = _TexNum;
        m_TexName = GetTextureName(_TexNum);
        m_TexIntroName =GetTextureIntroName(_TexNum);
			       
    }

    public Dictionary<string, object> ToJsonDict()
    {
        Dictionary<string, object> theDictionary = new Dictionary<string, object>(2);
        theDictionary.Add("name", m_Name);
        theDictionary.Add("avatarIdx", m_TexNum);
        return theDictionary;
    }

    public static PlPlayerAvatar FromJsonDict(Dictionary<string, object> dict)
    {
        string name = (string)dict["name"];
        // Both casts unbox, so "avatarIdx" must hold a boxed int; a long or double there throws
        // InvalidCastException, and a missing key throws KeyNotFoundException.
        int index = (int)dict["avatarIdx"];

        PlPlayerAvatar avatar = new PlPlayerAvatar();
        avatar.SetNameAndTextureChoice(name, index);
        return avatar;
    }

    // containing to a file name, from which we get name and index.
    public bool CreateFromLongFilename(String _LongFilename)
    {
        if (_LongFilename == null) {
            Debug.Log("LongFilename null in CreateFromLongFilename()");
            return false;
        }
        // With no slash, LastIndexOf gives -1 and the name starts at index 0. Example:
        // "dir/Ann_B_7.txt" gives "Ann_B_7", split at the last underscore into name "Ann_B" and
        // number 7.
        int indexDebutDuDernierChemin = _LongFilename.LastIndexOf("/");
        int indexPointExtension = _LongFilename.LastIndexOf(".");
        if (indexPointExtension == -1) {
            Debug.Log("LongFilename does not contain a dot : (" + _LongFilename + ") in CreateFromLongFilename()");
            return false;
        }
        string _FilenameWithoutExtension = _LongFilename.Substring(indexDebutDuDernierChemin + 1,
            indexPointExtension - indexDebutDuDernierChemin - 1);
        String _Name, sidx;

        int underScoreIndex = _FilenameWithoutExtension.LastIndexOf("_");
        if (underScoreIndex == -1) {
            Debug.Log("LongFilename does not contain a _ : (" + _LongFilename + ") in CreateFromLongFilename()");
            return false;
        }
        _Name = _FilenameWithoutExtension.Substring(0, underScoreIndex);
        sidx = _FilenameWithoutExtension.Substring(underScoreIndex + 1);
        int texNum;
        // Anything after the underscore that is not an integer is rejected and leaves the avatar
        // unchanged.
        if (!Int32.TryParse(sidx, out texNum)) {
            Debug.Log("LongFilename has no number after the _ : (" + _LongFilename + ") in CreateFromLongFilename()");
            return false;
        }
        SetNameAndTextureChoice(_Name, texNum);
        return true;
    }

	public override string ToString(){
		return "Avatar: Name: " + m_Name + " TexNum:" + m_TexNum; 
	}
}
