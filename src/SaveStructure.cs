/*
 * Turns a csUserData into ten encoded text fields and back again, so that csSaveLoad can write a
 * player's progress to XML without storing plain values. The GameItems constructor that takes a
 * csUserData encodes each value through csEncodedData, packing several small integers into one
 * number first. GetUserData reverses this, unpacking the same numbers in the opposite order. Both
 * directions must keep the same field order and the same base-20 or base-10 packing, or loaded
 * values land in the wrong members.
 */
using UnityEngine;
using System.Security.Cryptography;
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml.Serialization;

/// <summary>
/// The outer type holds no data of its own and writes nothing in GetObjectData; it only hosts the
/// nested GameItems record.
/// </summary>
[System.Serializable]
public class SaveStructure : ISerializable
{
	public SaveStructure()
    {
    }
    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
    }
    
	/// <summary>
	/// XmlSerializer, which csSaveLoad uses, writes the public string fields below; the
	/// ISerializable members serve formatter-based serialization only.
	/// </summary>
	[System.Serializable]
    public class GameItems : ISerializable
    {
        /// <summary>
        /// DataPrefix carries the encoded Name and DataSuffix the encoded Password; Data1 to Data8
        /// carry numeric state as encoded decimal text.
        /// </summary>
        public string DataPrefix;
        public string DataSuffix;
        public string Data1;
        public string Data2;
        public string Data3;
        public string Data4;
        public string Data5;
        public string Data6;
        public string Data7;
        public string Data8;

        public enum LicenceType
        {
            AdType, NoType, ExType, BiType, AmType, ProType
        } ;
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild the object during
        /// deserialization; fields start empty so an element missing from the XML decodes to an
        /// empty string.
        /// </summary>
        public GameItems()
        {
            DataPrefix = string.Empty;
            DataSuffix = string.Empty;
            Data1= string.Empty;
            Data2= string.Empty;
            Data3= string.Empty;
            Data4= string.Empty;
            Data5= string.Empty;
            Data6= string.Empty;
            Data7= string.Empty;
            Data8 = string.Empty;
        }
        /// <summary>
        /// Each value is turned into invariant or plain decimal text and handed to csEncodedData as
        /// the origin string, and the encoded text is stored.
        /// </summary>
        public GameItems(csUserData userdata)
        {
            csEncodedData ecd = new csEncodedData(userdata.Name, string.Empty);
            DataPrefix = ecd.GetEncodedData();
            ecd = new csEncodedData(userdata.Password, string.Empty);
            DataSuffix = ecd.GetEncodedData();
            ecd = new csEncodedData(userdata.Score.ToString(CultureInfo.InvariantCulture), string.Empty);
            Data1 = ecd.GetEncodedData();
            ecd = new csEncodedData(userdata.Health.ToString(CultureInfo.InvariantCulture), string.Empty);
            Data2 = ecd.GetEncodedData();
            // Packs four small integers in base 20, so each must lie in 0..19 to round-trip; for
            // example LevelMark 1, BusType 2, Licence 3, BlackMarks 4 give ((1*20+2)*20+3)*20+4 =
            // 8864.
            int data = userdata.LevelMark ;
            data = data * 20 + userdata.BusType;
            data = data * 20 + userdata.Licence;
            data = data * 20 + userdata.BlackMarks;
            ecd = new csEncodedData(data.ToString(), string.Empty);
            Data3 = ecd.GetEncodedData();

            ecd = new csEncodedData(userdata.RemainScore.ToString(CultureInfo.InvariantCulture), string.Empty);
            Data4 = ecd.GetEncodedData();
            ecd = new csEncodedData(userdata.CurrentScore.ToString(CultureInfo.InvariantCulture), string.Empty);
            Data5 = ecd.GetEncodedData();
            ecd = new csEncodedData(userdata.LastUpdateScore.ToString(CultureInfo.InvariantCulture), string.Empty);
            Data6 = ecd.GetEncodedData();
            
            // Same base-20 packing as Data3, with RemainBlackMarks in the highest place and
            // LastExperience in the lowest.
            data = userdata.RemainBlackMarks;
            data = data * 20 + userdata.LastUpdateLicence;
            data = data * 20 + userdata.LastMaxLicence;
            data = data * 20 + userdata.LastExperience;
            ecd = new csEncodedData(data.ToString(), string.Empty);
            Data7 = ecd.GetEncodedData();
            
            // PassedLevel is shifted one decimal place and Reserve1 fills the units digit, so
            // Reserve1 must be 0..9; PassedLevel 7 and Reserve1 2 give 72.
            data = userdata.PassedLevel;
            data = data * 10 + userdata.Reserve1;
            ecd = new csEncodedData(data.ToString(), string.Empty);
            Data8 = ecd.GetEncodedData();
        }
        /// <summary>
        /// Keys read here must match the names written by GetObjectData exactly, or GetValue
        /// throws.
        /// </summary>
        public GameItems(SerializationInfo info, StreamingContext ctxt)
        {
            DataPrefix  = (string)info.GetValue("DataPrefix", typeof(string));
            DataSuffix  = (string)info.GetValue("DataSuffix", typeof(string));
            Data1 = (string)info.GetValue("Data1", typeof(string));
            Data2 = (string)info.GetValue("Data2", typeof(string));
            Data3 = (string)info.GetValue("Data3", typeof(string));
            Data4 = (string)info.GetValue("Data4", typeof(string));
            Data5 = (string)info.GetValue("Data5", typeof(string));
            Data6 = (string)info.GetValue("Data6", typeof(string));
            Data7 = (string)info.GetValue("Data7", typeof(string));
            Data8 = (string)info.GetValue("Data8", typeof(string));
        }
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("DataPrefix", DataPrefix);
            info.AddValue("DataSuffix", DataSuffix);
            info.AddValue("Data1", Data1);
            info.AddValue("Data2", Data2);
            info.AddValue("Data3", Data3);
            info.AddValue("Data4", Data4);
            info.AddValue("Data5", Data5);
            info.AddValue("Data6", Data6);
            info.AddValue("Data7", Data7);
            info.AddValue("Data8", Data8);
        }
        /// <summary>
        /// Each field is decoded by giving csEncodedData an empty origin and the stored text; any
        /// value that does not parse back falls to 0 instead of throwing.
        /// </summary>
        public csUserData GetUserData()
        {
            csUserData ret = new csUserData();
            csEncodedData ecd = new csEncodedData(string.Empty, DataPrefix);
            ret.Name = ecd.GetOriginData();
            ecd = new csEncodedData(string.Empty, DataSuffix);
            ret.Password = ecd.GetOriginData();
            ecd = new csEncodedData(string.Empty, Data1);
            string OriginData = ecd.GetOriginData();
            float fData = 0;
            // Parsing with the invariant culture matches the invariant ToString used when saving,
            // so a '.' decimal separator reads back regardless of device locale.
            if( float.TryParse(OriginData, NumberStyles.Float, CultureInfo.InvariantCulture, out fData) == false)
            fData = 0;
            ret.Score = fData;
            ecd = new csEncodedData(string.Empty, Data2);
            OriginData = ecd.GetOriginData();
            fData = 0;
            if (float.TryParse(OriginData, NumberStyles.Float, CultureInfo.InvariantCulture, out fData) == false)
                fData = 0;
            ret.Health = fData;
            
            ecd = new csEncodedData(string.Empty, Data3);
            OriginData = ecd.GetOriginData();
            int iData = 0;
            if (int.TryParse(OriginData, out iData) == false)
                iData = 0;
            
            // Unpacks from the lowest base-20 digit upward; tracing 8864: 8864 % 20 = 4
            // BlackMarks, 8860/20 = 443, 443 % 20 = 3 Licence, 440/20 = 22, 22 % 20 = 2 BusType,
            // 20/20 = 1, LevelMark 1.
            ret.BlackMarks = iData % 20;
            iData = (iData - ret.BlackMarks) / 20;
            ret.Licence = iData % 20;
            iData = (iData - ret.Licence) / 20;
            ret.BusType = iData % 20;
            iData = (iData - ret.BusType) / 20;
            ret.LevelMark = iData % 20;

            ecd = new csEncodedData(string.Empty, Data4);
            OriginData = ecd.GetOriginData();
            fData = 0;
            if (float.TryParse(OriginData, NumberStyles.Float, CultureInfo.InvariantCulture, out fData) == false)
                fData = 0;
            ret.RemainScore = fData;
            ecd = new csEncodedData(string.Empty, Data5);
            OriginData = ecd.GetOriginData();
            fData = 0;
            if (float.TryParse(OriginData, NumberStyles.Float, CultureInfo.InvariantCulture, out fData) == false)
                fData = 0;
            ret.CurrentScore = fData;
            ecd = new csEncodedData(string.Empty, Data6);
            OriginData = ecd.GetOriginData();
            fData = 0;
            if (float.TryParse(OriginData, NumberStyles.Float, CultureInfo.InvariantCulture, out fData) == false)
                fData = 0;
            ret.LastUpdateScore = fData;
            ecd = new csEncodedData(string.Empty, Data7);
            OriginData = ecd.GetOriginData();
            iData = 0;
            if (int.TryParse(OriginData, out iData) == false)
                iData = 0;

            // Unpacks Data7 in the reverse of its packing order, so LastExperience comes out first
            // and RemainBlackMarks last.
            ret.LastExperience = iData % 20;
            iData = (iData - ret.LastExperience) / 20;
            ret.LastMaxLicence = iData % 20;
            iData = (iData - ret.LastMaxLicence) / 20;
            ret.LastUpdateLicence = iData % 20;
            iData = (iData - ret.LastUpdateLicence) / 20;
            ret.RemainBlackMarks = iData % 20;

            ecd = new csEncodedData(string.Empty, Data8);
            OriginData = ecd.GetOriginData();
            iData = 0;
            if (int.TryParse(OriginData, out iData) == false)
                iData = 0;
            // PassedLevel takes every digit above the units place without a modulo, so it is not
            // limited to one digit.
            ret.PassedLevel = iData / 10;
            ret.Reserve1 = iData % 10;

            
            return ret;
        }
    }
}
