/*
 * Reads and writes objects and text on disk. Objects are saved with XmlSerializer by default or
 * with BinaryFormatter on request. They load back only in binary form, from a file or a Resources
 * TextAsset, and loading gives null when the source is absent. The text helpers resolve a name
 * against a Data folder beside the application unless told to use it as a plain path, and paths
 * come out with forward slashes.
 */
#pragma warning disable SYSLIB0011 // BinaryFormatter is obsolete in .NET; the Unity code still uses it here
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace TalreLin.Algebra.Utilities
{
	public class FileUtility
	{
		public static void SaveBytes(string _FileName, byte[] _Data)
		{
			// Only logs an error; nothing is written to disk.
			Debug.LogError("NO OP: ot saving to file system: " + _FileName);		
		}

		public static System.Object DesiralizeFromResources(string _path)
		{	
			// The path is relative to a Resources folder; a missing asset, or one that is not a
			// TextAsset, yields null.
			TextAsset asset = Resources.Load(_path) as TextAsset;
			
			if(asset != null)
			{
				Stream stream = new MemoryStream(asset.bytes);
				BinaryFormatter formatter = new BinaryFormatter();
				System.Object returnObj = formatter.Deserialize(stream);
				stream.Close();
				return returnObj;
			}
			
			return null;
		}

		public static System.Object Desiralize(string _path)
		{
			if(File.Exists(_path))
			{
				Stream stream = File.Open(_path, FileMode.Open);
				BinaryFormatter formatter = new BinaryFormatter();
				System.Object returnObj = formatter.Deserialize(stream);
				stream.Close();
				return returnObj;
			}
			
			return null;
		}
		
		
		public static void Serialize (System.Object _Obj, string _path, bool _XmlFormat = true)
		{
			if(_XmlFormat)
				SerializeXml(_Obj, _path);
			else
				SerializeBin(_Obj, _path);
		}
		
		public static void SerializeBin (System.Object _Obj, string _path)
		{
			// FileMode.Create truncates any existing file at _path.
			Stream stream = File.Open(_path, FileMode.Create);
			BinaryFormatter formatter = new BinaryFormatter();
		
			formatter.Serialize(stream, _Obj);

			stream.Close();			
		}
		
		public static void SerializeXml(System.Object _Obj, string _path)
		{
			Stream stream = File.Open(_path, FileMode.Create);
			// The serializer is built for the runtime type of _Obj, so a derived instance writes
			// its own members.
			System.Xml.Serialization.XmlSerializer xmls = new System.Xml.Serialization.XmlSerializer(_Obj.GetType());
			xmls.Serialize(stream, _Obj);
			stream.Close();
		}

		/// <summary>
		/// On macOS Application.dataPath ends in the bundle's Contents folder, so going up two
		/// levels reaches the folder holding the .app. Elsewhere, going up one level reaches the
		/// folder that holds the data folder.
		/// </summary>
		public static string GetExternDataPath()
		{
			// Application path
			string _ApplicationPath;
			
			// Only for the Mac case
			if(Application.dataPath.Contains(".app"))
				_ApplicationPath = Application.dataPath + @"/../../Data";
			else
				_ApplicationPath = Application.dataPath + @"/../Data";
			
			return ConvertFilePathToResourcePath(_ApplicationPath);
		}

		internal static string ConvertFilePathToResourcePath(string _path)
		{
			return _path.Replace("\\", "/");
		}
		
		public static string[] ListDirectoryFiles(string DirName)
		{
			// Returns top-level files only, as full paths with backslashes turned into forward
			// slashes.
			string[] _Files = Directory.GetFiles(DirName);
			
			for(int i=0; i<_Files.Length; ++i)
				_Files[i] = ConvertFilePathToResourcePath(_Files[i]);
			
			return _Files;
		}
		
		public static void SaveTxtInFile(string _Txt, string _FileName, bool InExternDataPath = true)
		{
			string _Path;
			
			if(InExternDataPath)
				_Path = GetExternDataPath() + "/" + _FileName;
			else
				_Path = _FileName;
			
			// Overwrites any existing file.
			using(StreamWriter sw = new StreamWriter(_Path))
				sw.Write(_Txt);

		}
		
		public static void AppendLinesToFile(List<string> _Lines, string _FileName, bool InExternDataPath = true)
		{
			string _Path;
			
			if(InExternDataPath)
				_Path = GetExternDataPath() + "/" + _FileName;
			else
				_Path = _FileName;
			
			// Creates the file when it is missing, otherwise appends to it.
			using (StreamWriter sr = File.AppendText(_Path)) 
			{
				foreach(string Line in _Lines)
					sr.WriteLine(Line);
				
				sr.Flush();
			}
		}
		
		public static string LoadFileInTxt(string _FileName, bool InExternDataPath = true)
		{
			string _Path;
			
			if(InExternDataPath)
				_Path = GetExternDataPath() + "/" + _FileName;
			else
				_Path = _FileName;
			
			using(StreamReader sr = new StreamReader(_Path))
				return sr.ReadToEnd();
			
		}
	}
}
