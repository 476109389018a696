/*
 * Saves and loads a player's csUserData as one XML file next to the application's data. CreateXML
 * wraps the data in SaveStructure.GameItems, which encodes every field, serializes it with
 * XmlSerializer and replaces the file; LoadXML reads the file back, deserializes and decodes it.
 * If no file exists, LoadXML returns a fresh csUserData with its default values.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using System.Xml;

public class csSaveLoad
{
    bool _shouldsave;
    bool _shouldload;
    bool _switchsave;
    bool _switchload;
    string _filepath;
    bool isSaving;
    bool isLoading;
    string _data = string.Empty;
    
    //Constructor of the class. Sets the path of the data file.
    public csSaveLoad()
    {
        // The path is fixed at construction, so every instance reads and writes the same file.
        _filepath = pathForDocumentsFile("LevelsAsset.unity3d");
        string str = SystemInfo.operatingSystem.ToString().ToLower() + SystemInfo.graphicsMemorySize.ToString().ToLower() + SystemInfo.systemMemorySize.ToString().ToLower();
        str = GetNormalStr(str);
    }
    
    //------------------------XML------------
    //This converts a valid UTF-8 encoded character array into a string object.
    private string UTF8ByteArrayToString(byte[] characters)
    {

        UTF8Encoding encoding = new UTF8Encoding();
        string constructedString = encoding.GetString(characters);
        return (constructedString);
    }

    //This convertes the string object into a UTF-8 byte array.
    private byte[] StringToUTF8ByteArray(string pXmlString)
    {

        UTF8Encoding encoding = new UTF8Encoding();
        byte[] byteArray = encoding.GetBytes(pXmlString);
        return byteArray;
    }

    //Here we serialize our UserData object of myData   
    private string SerializeObject(object pObject)
    {
        // The serializer is bound to GameItems, so only that type can be passed in.
        string XmlizedString = null;
        MemoryStream memoryStream = new MemoryStream();
        XmlSerializer xs = new XmlSerializer(typeof(SaveStructure.GameItems));
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
        xs.Serialize(xmlTextWriter, pObject);
        memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
        XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
        return XmlizedString;
    }

    //Here we deserialize the serialized myData
    private object DeserializedObject(string pXmlizedString)
    {
        XmlSerializer xs = new XmlSerializer(typeof(SaveStructure.GameItems));
        MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
        XmlTextReader xmlTextReader = new XmlTextReader(memoryStream);
        // With a null resolver the reader does not fetch external resources such as DTDs named in
        // the file.
        xmlTextReader.XmlResolver = null;
        return xs.Deserialize(xmlTextReader);
    }

    //--------------------------------------
    public void CreateXML(csUserData savedata)
    {
        StreamWriter writer;
        // Any existing file is deleted and recreated, so each save replaces the previous one
        // entirely.
        FileInfo t = new FileInfo(_filepath);
        if (!t.Exists)
        {
            writer = t.CreateText();
        }
        else
        {
            t.Delete();
            writer = t.CreateText();
        }
        SaveStructure.GameItems data = new SaveStructure.GameItems(savedata);
        string str = SerializeObject(data);
        writer.Write(str);
        writer.Close();
    }

    //GetUserData From Xml
    public csUserData LoadXML()
    {
			csUserData myData = new csUserData();
			// With no file, the constructor defaults in csUserData come back unchanged.
			if(System.IO.File.Exists(_filepath))
			{
        StreamReader r = File.OpenText(_filepath);
        string _info = r.ReadToEnd();
        r.Close();
        SaveStructure.GameItems data = new SaveStructure.GameItems(myData);
        data = (SaveStructure.GameItems)DeserializedObject(_info);
				myData = data.GetUserData();
			};
        return myData;
    }
    /// <summary>
    /// iOS strips five trailing characters and one directory level from dataPath before adding
    /// Documents; Android and other platforms use the parent directory of persistentDataPath or
    /// dataPath.
    /// </summary>
    public string pathForDocumentsFile(string filename)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(Path.Combine(path, "Documents"), filename);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            string path = Application.persistentDataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(path, filename);
        }
        else
        {
            string path = Application.dataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(path, filename);
        }
    }

    private string GetNormalStr(string str)
    {
        string ret = string.Empty;
        for (int i = 0; i < str.Length; i++)
        {
        }
        return ret;
    }
}
