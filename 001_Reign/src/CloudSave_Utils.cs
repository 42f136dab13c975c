/*
 * Static helpers shared by the cloud-save coroutines: hashing, UTF-8 and Base64 conversion, tag
 * extraction from server replies, e-mail format checking, URL scheme adjustment and random string
 * generation. Replies are parsed as plain text with IndexOf and Substring, so tags are matched
 * literally. Only the first occurrence of a tag counts, except in GetValuesInsideTags. The MD5
 * helpers return lowercase hex, which the request forms send and the save check compares as plain
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class CloudSave_Utils {

	public static string RSA_encrypt (string toBeEncrypted)
	{
		return toBeEncrypted;         //this means RSA is diabled !
	}

	public static  void generateAESkeyAndIV()
	{
	}


	public static string AES_encrypt(string input) {
		return AES_encrypt(input,false);
	}

	/// <summary>
	/// With MD5 set, the input is replaced by its 32-character hex digest before the useEncryption
	/// check, so the plain text is not passed any further.
	/// </summary>
	public static string AES_encrypt(string input,bool MD5) {
		if (MD5) {input=MD5_encrypt(input);}

		if (!CloudSave_Config.useEncryption) { return input; }

		    return input;
	}






	public static  string AES_decrypt(string input) {

		if (!CloudSave_Config.useEncryption) { return input;

                               }


		// An empty input is rejected with a logged error only when useEncryption is on; when it is
		// off, the empty string is returned unchanged.
		if (input.Length == 0) {
			Debug.LogError ("The string to decrypt in AES is empty");
			return string.Empty ;
		}
		
		return input;
	}


    /// <summary>
    /// The input is UTF-8 encoded, and each byte of the hash becomes two lowercase hex digits
    /// through "x2", so the 16-byte MD5 digest yields 32 characters.
    /// </summary>
    static string GetMd5Hash(MD5 md5Hash, string input)
    {
        byte[] data = md5Hash.ComputeHash(UTF8Encoding.UTF8.GetBytes(input));
        StringBuilder sBuilder = new StringBuilder();
        for (int i = 0; i < data.Length; i++)
        {
            sBuilder.Append(data[i].ToString("x2"));
        }
        return sBuilder.ToString();
    }

    public static string MD5_encrypt(string input) {
        string hash=string.Empty;
        // A new MD5 instance is created for each call and disposed by the using block.
        using (MD5 md5Hash = MD5.Create()) { hash = GetMd5Hash(md5Hash, input); }
		return hash;
	}

	public static string MD5_encryptWithSalt(string input) {
		// The salt is appended after the input; for example, input "abc" with salt "s" is hashed
		// as "abcs".
		return MD5_encrypt(input + CloudSave_Config.md5salt);
	}


	public static string convertBytesToString(byte[] bytes)
    { return UTF8Encoding.UTF8.GetString(bytes, 0, bytes.Length); }

    public static byte[] convertStringToBytes(string s)
    { return UTF8Encoding.UTF8.GetBytes(s); }





	public static  bool TestValidEmailFormat(string email)
	{
		string[] splittedMail;

			//test for the '@' char and exactly one dot after this '@'
		splittedMail =email.Split ('@');

		if (splittedMail.Length == 2) { //only one occurence of the character '@' on this string
			string[] secondPart= splittedMail[1].Split('.');
			if (secondPart.Length >=2) //at least the TLD and a part before it 
			{//second part is not empty (x.com<--valid but x.com.<-- not valid)
				if (secondPart[secondPart.Length-1].Length==0){return false;}
				return true;
			}
			else {return false;   //only one dot
			}		
		}
		else {return false; //there are none or two or more '@'
		}

	}





    /// <summary>
    /// Returns the text between the first &lt;tag&gt; and the next &lt;/tag&gt; after it, or false
    /// with an empty value when either tag is missing. Example: tag "SID" on
    /// "&lt;SID&gt;42&lt;/SID&gt;" yields "42".
    /// </summary>
    public static bool GetValueInsideTag(string text, string tag, out string value)
    {
        value = string.Empty;
        string valTag = "<" + tag + ">";
        string end_valTag = "</" + tag + ">";
        int index = text.IndexOf(valTag);
        if (index < 0) { return false; }
        index += valTag.Length;
        int endIndex = text.IndexOf(end_valTag, index);
        if (endIndex < 0) { return false; }
        value = text.Substring(index, endIndex - index);
        return true;
    }

    public static string[] GetValuesInsideTags(string text, string tag)
    {
        List<string> retValues = new List<string>();
        string valTag = "<" + tag + ">";
        string end_valTag = "</" + tag + ">";
        int currIndex = 0;
        // Each pass resumes just after the closing tag, so "<v>a</v><v>b</v>" gives ["a","b"]. An
        // opening tag with no closing tag stops the scan, and the values already found are kept.
        while (currIndex < text.Length && (currIndex = text.IndexOf(valTag, currIndex)) >= 0) {
            currIndex += valTag.Length;
            int endIndex = text.IndexOf(end_valTag, currIndex);
            if (endIndex < 0) { break; }
            retValues.Add(text.Substring(currIndex, endIndex - currIndex));
            currIndex += end_valTag.Length;
        }
        return retValues.ToArray();
    }



    /// <summary>
    /// Splits on the delimiter, trims each entry and splits it at its first '='. Empty entries are
    /// skipped, an entry without '=' maps to an empty value, and a repeated key keeps its last
    /// value. Example: "a=1; b ;a=2" with ';' gives a→"2" and b→"".
    /// </summary>
    public static Dictionary<string,string> ParseKeysAssignedValues(string text, char delimeter) {
        Dictionary<string, string> dicVals = new Dictionary<string, string>();
        string[] temp = text.Split(delimeter);
        for (int i = 0; i < temp.Length; i++) {
            string keyval = temp[i].Trim();
            if (keyval.Length == 0) { continue; }
            int equalIndex = keyval.IndexOf('=');
            if (equalIndex < 0) { dicVals[keyval] = string.Empty; continue; }
            string key = keyval.Substring(0, equalIndex).Trim();
            string val = keyval.Substring(equalIndex+1).Trim();
            dicVals[key] = val;
        }
        return dicVals;
    }



    /// <summary>
    /// valTag includes everything before the value, and the value runs to the next '&gt;'. Example:
    /// "&lt;KEY=abc&gt;" with valTag "&lt;KEY=" gives start 0+5 and end 8, so the value is "abc".
    /// </summary>
    public static bool GetValueOfTag(string text, string valTag, out string outval) {
		outval=string.Empty;
		int indexstart=text.IndexOf(valTag);
		if (indexstart>=0) { //start of key tag found
			int indexend=text.IndexOf('>',indexstart);
			if (indexend>=0) { outval=text.Substring(indexstart+valTag.Length,(indexend-(indexstart+valTag.Length))); return true; }
		}
		return false;
	}



	/// <summary>
	/// Uses the same scan as GetValueOfTag, but int.Parse throws on non-numeric or out-of-range
	/// text instead of returning false.
	/// </summary>
	public static bool GetIntValueOfTag(string text, string valTag, out int outval) {
		outval=0;
		int indexstart=text.IndexOf(valTag);
		if (indexstart>=0) { //start of key tag found
			int indexend=text.IndexOf('>',indexstart);
			if (indexend>=0) { outval=int.Parse(text.Substring(indexstart+valTag.Length,(indexend-(indexstart+valTag.Length)))); return true; }
		}
		return false;
	}

	/// <summary>
	/// Returns false only when no "&lt;ERROR=" appears. The text up to the next '&gt;' is split at
	/// its first '#'. Example: "&lt;ERROR=Bad login#12&gt;" gives errorText "Bad login" and
	/// errorExtCode "12". Without a closing '&gt;', the whole reply is searched for '#'.
	/// </summary>
	public static bool ParseErrorCode(string text, out string errorText, out string errorExtCode) {
		string start_errorTag="<ERROR=";
		int index=text.IndexOf(start_errorTag);
		if (index<0) { errorText=string.Empty; errorExtCode=string.Empty; return false; }
		errorText=text;
		errorExtCode=string.Empty;
		//
		int indexend=errorText.IndexOf('>',index);
		if (indexend>=0) { errorText=errorText.Substring(index+start_errorTag.Length,(indexend-(index+start_errorTag.Length))); }
		//
		int indexErrCode=errorText.IndexOf('#');
		if (indexErrCode>=0) {
			errorExtCode=errorText.Substring(indexErrCode+1);
			errorText=errorText.Substring(0,indexErrCode);
		}
		return true;
	}



    public static string GetUrlWithSecureProtocol(string url)
    {
        if (Platform.iOS || Platform.macOsStandalone)
        {
            if (url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) { return url; }
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)) { return "https://" + url.Substring(7); }
            return "https://" + url;
        }
        return url;
    }



    /// <summary>
    /// Each character takes four random bytes read as a UInt32, and the value modulo 36 indexes the
    /// uppercase letters and digits. A len of 0 returns an empty string.
    /// </summary>
    public static string GenRandomString(int len) {
        string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        string ret = string.Empty;
        using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider()) {
            byte[] buffer = new byte[4];
            for (int i = 0; i < len; i++) {
                rng.GetBytes(buffer);
                int index = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)chars.Length);
                ret += chars[index];
            }
        }
        return ret;
    }



    public static string EncodeBase64(string plain) {
        byte[] plainBytes = UTF8Encoding.UTF8.GetBytes(plain);
        return Convert.ToBase64String(plainBytes);
    }

    /// <summary>
    /// Throws a FormatException on input that is not valid Base64, and decodes the bytes as UTF-8
    /// to match EncodeBase64.
    /// </summary>
    public static string DecodeBase64(string encoded) {
        byte[] encodedBytes = Convert.FromBase64String(encoded);
        return UTF8Encoding.UTF8.GetString(encodedBytes, 0, encodedBytes.Length);
    }

}
