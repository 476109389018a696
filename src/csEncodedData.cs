/*
 * Encodes and decodes short text against a key string built from this device's graphics memory,
 * system memory and operating system description. Text is first normalized to lowercase letters,
 * digits, '-' and '.', with anything else turned into "A". Encoding gives each character three
 * decimal digits: its table number plus the table number of the key character at the same
 * position, wrapping around the key. Decoding reads three digits at a time and subtracts the same
 * key number, so the key must be rebuilt the same way to recover the text.
 */
using UnityEngine;
using System.Collections.Generic;



public class csEncodedData
{
	string basestr = string.Empty;
	string encodedbasestr = string.Empty;
	string originstr = string.Empty;
	string encodedstr = string.Empty;
	
	int baseCount;
	bool fHackedInfo;

    static Dictionary<string, int> encodeTable;
    static Dictionary<string, int> decodeTable;
    public csEncodedData(string origin,string encoded)
	{
		// The key depends on the running device, so text encoded on one device decodes to other
		// characters, often "A", where any of these values differ.
		basestr = GetNormalStr(SystemInfo.graphicsMemorySize.ToString() + SystemInfo.systemMemorySize.ToString() + SystemInfo.operatingSystem.ToString() );
		baseCount = basestr.Length;
		fHackedInfo = false;
		// The origin string wins when both are given; with both empty, both results stay empty.
		if(origin.Length > 0)
		{
			originstr = GetNormalStr(origin);
			SetEncodedStr();
		}
		else if(encoded.Length > 0)
		{
			encodedstr = GetNormalStr(encoded);
			SetOriginStr();
		}
		else
		{
			originstr = string.Empty;
			encodedstr = string.Empty;
		}
		
	}

	/// <summary>
	/// Normalizes one character at a time, so the result has the same length as the input.
	/// </summary>
	private string GetNormalStr(string str)
	{
		string ret = string.Empty;
		for(int i = 0 ; i < str.Length ; i++)
		{
			ret += GetNormalChar( str.Substring(i,1) );
		}
		return ret;
	}

	
	/// <summary>
	/// Uppercase letters map to lowercase; every other character outside the listed set maps to
	/// "A", which has no table number and encodes as the key number alone.
	/// </summary>
	private string GetNormalChar(string ochar)
	{
		string ret = string.Empty;

        string lochar = ochar.ToLower();

		switch (lochar) {
		case "a": case "b" : case "c":  case "d":  case "e":  case "f": case "g":
		case "h": case "i": case "j":  case "k":  case "l":  case "m": case "n":
		case "o": case "p": case "q":  case "r":  case "s":  case "t": case "u":
		case "v": case "w": case "x":  case "y":  case "z":  
		case "0": case "1": case "2":  case "3":  case "4":  case "5": case "6":
		case "7": case "8": case "9":  case "-":  case ".":  
			ret = lochar;
			break;
		default:
			ret = "A";
			break;
		}
		return ret;
	}

	/// <summary>
	/// Expects the encoded text to be whole three-digit groups; int.Parse throws on a non-digit
	/// group.
	/// </summary>
	private void SetOriginStr()
	{
		string retstr = string.Empty;
        // Starting at -1 and incrementing before use makes the first group use key index 0,
        // matching iorigin % baseCount in SetEncodedStr.
        int i = -1;
		for(int istr = 0 ; istr < encodedstr.Length ; istr+=3 )
		{
			i++;
			i %= baseCount;
			int iChar = int.Parse( encodedstr.Substring(istr,3) );
			iChar -= encodingCharToInt(basestr.Substring(i,1));

			retstr += decodingIntToChar (iChar);

		}
		originstr = retstr;
	}
	
	/// <summary>
	/// Every table value is below 500, so each sum is under 1000 and PadLeft keeps every group
	/// exactly three digits wide for SetOriginStr.
	/// </summary>
	private void SetEncodedStr()
	{
		string ret = string.Empty;
		for(int iorigin = 0 ; iorigin < originstr.Length ; iorigin++)
		{
			int istr = iorigin % baseCount;
			ret += (encodingCharToInt(originstr.Substring(iorigin,1)) + encodingCharToInt(basestr.Substring(istr,1))).ToString().PadLeft(3, '0').ToLower();
		}
		encodedstr = ret;
	}
	
	public string GetEncodedData()
	{
        return encodedstr;
    }
	
	public string GetOriginData()
	{
		return originstr;
	}


	/// <summary>
	/// Rebuilds the key with the operating system first, then maps each of the first key-length
	/// characters of the stored encoded text to its table number and concatenates them; the data
	/// counts as untouched only when this equals the given string.
	/// </summary>
	public bool IsHacked(string encodedbasestr)
	{
		basestr = GetNormalStr(SystemInfo.operatingSystem.ToString() + SystemInfo.graphicsMemorySize.ToString() + SystemInfo.systemMemorySize.ToString() );
		string encodedstr = string.Empty;
		for(int i = 0 ; i < basestr.Length ; i++)
		{
			encodedstr += encodingCharToInt( this.encodedstr.Substring(i,1) );
		}
		if(encodedstr == encodedbasestr) return false;
		
	
		return true;
	}
	/// <summary>
	/// Builds the same concatenated string that IsHacked compares against.
	/// </summary>
	public string GetEncodedBaseStr()
	{
		basestr = GetNormalStr(SystemInfo.operatingSystem.ToString() + SystemInfo.graphicsMemorySize.ToString() + SystemInfo.systemMemorySize.ToString() );
		string encodedstr = string.Empty;
		for(int i = 0 ; i < basestr.Length ; i++)
		{
			encodedstr += encodingCharToInt( this.encodedstr.Substring(i,1) );
		}
		return encodedstr;
	}
	/// <summary>
	/// Characters not in the table, including "A", give 0.
	/// </summary>
	private int encodingCharToInt(string ochar)
	{
		int iChar = 0;
		switch (ochar) {
		case "a":            iChar = 001;		break;
		case "b" :           iChar = 321;		break; 
		case "c":            iChar = 132;		break;
		case "d":            iChar = 164;		break;
		case "e":            iChar = 376;		break;
		case "f":            iChar = 134;		break;
		case "g":            iChar = 360;		break;
		case "h":            iChar = 289;		break;
		case "i":            iChar = 432;		break;
		case "j":            iChar = 129;		break;
		case "k":            iChar = 125;		break;
		case "l":            iChar = 444;		break;
		case "m":            iChar = 165;		break;
		case "n":            iChar = 192;		break;
		case "o":            iChar = 320;		break;
		case "p":            iChar = 098;		break;
		case "q":            iChar = 149;		break;
		case "r":            iChar = 479;		break;
		case "s":            iChar = 170;		break;
		case "t":            iChar = 315;		break;
		case "u":            iChar = 199;		break;
		case "v":            iChar = 195;		break;
		case "w":            iChar = 118;		break;
		case "x":            iChar = 425;		break;
		case "y":            iChar = 227;		break;
		case "z":            iChar = 200;		break;
		case "0":            iChar = 209;		break;
		case "1":            iChar = 101;		break;
		case "2":            iChar = 319;		break;
		case "3":            iChar = 333;		break;
		case "4":            iChar = 180;		break;
		case "5":            iChar = 203;		break;
		case "6":            iChar = 488;		break;
		case "7":            iChar = 355;		break;
		case "8":            iChar = 367;		break;
		case "9":            iChar = 157;		break;
		case "-":            iChar = 330;		break;
		case ".":            iChar = 410;		break;
		default:
			iChar = 0;
			break;
		}
		return iChar;
	}
	/// <summary>
	/// A number with no table entry, such as one left by a different key, decodes to "A".
	/// </summary>
	private string decodingIntToChar(int intchar)
	{
		string ret = string.Empty;
		switch (intchar) {
		case  001:	ret += "a"; break;
		case  321:	ret += "b"; break; 
		case  132:	ret += "c"; break;
		case  164:	ret += "d"; break;
		case  376:	ret += "e"; break;
		case  134:	ret += "f"; break;
		case  360:	ret += "g"; break;
		case  289:	ret += "h"; break;
		case  432:	ret += "i"; break;
		case  129:	ret += "j"; break;
		case  125:	ret += "k"; break;
		case  444:	ret += "l"; break;
		case  165:	ret += "m"; break;
		case  192:	ret += "n"; break;
		case  320:	ret += "o"; break;
		case  098:	ret += "p"; break;
		case  149:	ret += "q"; break;
		case  479:	ret += "r"; break;
		case  170:	ret += "s"; break;
		case  315:	ret += "t"; break;
		case  199:	ret += "u"; break;
		case  195:	ret += "v"; break;
		case  118:	ret += "w"; break;
		case  425:	ret += "x"; break;
		case  227:	ret += "y"; break;
		case  200:	ret += "z"; break;
		case  209:	ret += "0"; break;
		case  101:	ret += "1"; break;
		case  319:	ret += "2"; break;
		case  333:	ret += "3"; break;
		case  180:	ret += "4"; break;
		case  203:	ret += "5"; break;
		case  488:	ret += "6"; break;
		case  355:	ret += "7"; break;
		case  367:	ret += "8"; break;
		case  157:	ret += "9"; break;
		case  330:	ret += "-"; break;
		case  410:	ret += "."; break;
		default:
			ret += "A";
			break;
		}
		return ret;
	}
}
