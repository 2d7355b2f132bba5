/*
 * Keeps string, float and int preferences in three in-memory dictionaries behind one lazily
 * created shared instance, and persists them through EncryptedFileWriter. The first static call
 * builds the instance, which loads and parses the stored file. The setters, getters and deletes
 * only touch memory, so changes last only after Save or DeleteAll writes the whole set back as one
 * pipe-delimited string. Reload throws away unsaved changes by reading the file again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class SecurePlayerPrefs {

	private static SecurePlayerPrefs instance;

	/// <summary>
	/// The three dictionaries are separate, so one key can hold a string, a float and an int at
	/// once.
	/// </summary>
	private Dictionary<string,string> stringValues;
	private Dictionary<string,int>    intValues;
	private Dictionary<string,float>  floatValues;
	private EncryptedFileWriter			fileWriter;

	protected SecurePlayerPrefs() 
	{
		stringValues = new Dictionary<string, string>();
		intValues    = new Dictionary<string, int>();
		floatValues  = new Dictionary<string, float>();

		fileWriter = new EncryptedFileWriter();

		LoadData();
	}


	/// <summary>
	/// The first call runs the constructor, so it is also the point where the file is read.
	/// </summary>
	public static SecurePlayerPrefs GetInstance()
	{
		if(instance == null)
		{
			instance = new SecurePlayerPrefs();
		}
		
		return instance;
	}


	public static void Save()
	{
		SecurePlayerPrefs obj = GetInstance();
		obj.SaveData();
	}


	/// <summary>
	/// Returns true if the key exists in any of the three types, whatever its type.
	/// </summary>
	public static bool HasKey(string _key)
	{
		Dictionary<string,string> strings = GetInstance().stringValues;
		Dictionary<string,float>  floats  = GetInstance().floatValues;
		Dictionary<string,int>    ints  = GetInstance().intValues;
		
		if(strings.ContainsKey(_key) || 
	   	   floats.ContainsKey(_key)  || 
		   ints.ContainsKey(_key)){
			return true;
		}
		
		return false;

	}

	/// <summary>
	/// Changes memory only, and nothing is written until Save is called.
	/// </summary>
	public static void SetString(string _key, string _value)
	{
		Dictionary<string,string> values = GetInstance().stringValues;

		if(values.ContainsKey(_key))
		{
			values[_key] = _value;
		}
		else
		{
			values.Add(_key, _value);
		}
	}


	/// <summary>
	/// A missing key gives null, while GetFloat and GetInt give 0 instead.
	/// </summary>
	public static string GetString(string _key)
	{
		string value = null;
		Dictionary<string,string> values = GetInstance().stringValues;

		if(values.ContainsKey(_key))
		{
			values.TryGetValue(_key, out value);
		}

		return value;
	}


	public static void SetFloat(string _key, float _value)
	{
		Dictionary<string,float> values = GetInstance().floatValues;
		
		if(values.ContainsKey(_key))
		{
			values[_key] = _value;
		}
		else
		{
			values.Add(_key, _value);
		}
	}
	
	
	public static float GetFloat(string _key)
	{
		float value = 0.0f;
		Dictionary<string,float> values = GetInstance().floatValues;
		
		if(values.ContainsKey(_key))
		{
			values.TryGetValue(_key, out value);
		}
		
		return value;
	}


	public static void SetInt(string _key, int _value)
	{
		Dictionary<string,int> values = GetInstance().intValues;
		
		if(values.ContainsKey(_key))
		{
			values[_key] = _value;
		}
		else
		{
			values.Add(_key, _value);
		}
	}
	
	
	public static int GetInt(string _key)
	{
		int value = 0;
		Dictionary<string,int> values = GetInstance().intValues;
		
		if(values.ContainsKey(_key))
		{
			values.TryGetValue(_key, out value);
		}
		
		return value;
	}


	/// <summary>
	/// Removes the key from all three types, so a string and an int under the same key both go.
	/// </summary>
	public static void DeleteKey(string _key)
	{
		Dictionary<string,string> strings = GetInstance().stringValues;
		Dictionary<string,float>  floats  = GetInstance().floatValues;
		Dictionary<string,int>    ints  = GetInstance().intValues;

		if(strings.ContainsKey(_key))
		{
			strings.Remove(_key);
		}
		if(floats.ContainsKey(_key))
		{
			floats.Remove(_key);
		}
		if(ints.ContainsKey(_key))
		{
			ints.Remove(_key);
		}
	}


	/// <summary>
	/// Unlike ClearAllValues, this also writes the now empty set to the file straight away.
	/// </summary>
	public static void DeleteAll()
	{

		ClearAllValues();

		SecurePlayerPrefs obj = GetInstance();
		obj.SaveData();

	}

	public static void ClearAllValues()
	{
		Dictionary<string,string> strings = GetInstance().stringValues;
		Dictionary<string,float>  floats  = GetInstance().floatValues;
		Dictionary<string,int>    ints  = GetInstance().intValues;
		
		strings.Clear();
		floats.Clear();
		ints.Clear();
	}

	
	private void SaveData()
	{
		string data = string.Empty;
		
		foreach(KeyValuePair<string, string> entry in stringValues)
		{
			// Escaping keys and values keeps a '|' inside them from being read as a separator, and
			// a null string is saved as an empty one.
			data += "s|" + Uri.EscapeDataString(entry.Key) + "|" + Uri.EscapeDataString(entry.Value ?? string.Empty) + "|";
		}
		foreach(KeyValuePair<string, float> entry in floatValues)
		{
			data += "f|" + Uri.EscapeDataString(entry.Key) + "|" + entry.Value + "|";
		}
		foreach(KeyValuePair<string, int> entry in intValues)
		{
			data += "i|" + Uri.EscapeDataString(entry.Key) + "|" + entry.Value + "|";
		}

		fileWriter.SaveFile(data);
	}


	public void Reload()
	{
		// Fresh dictionaries are needed because the parser uses Add, which throws on a key that is
		// already present.
		stringValues = new Dictionary<string, string>();
		intValues    = new Dictionary<string, int>();
		floatValues  = new Dictionary<string, float>();
		LoadData();
	}


	private void LoadData()
	{
		string data = fileWriter.LoadFile();
		
		ParseLoadedData(data);
	}




	private void ParseLoadedData(string _data)
	{
		if(_data.Length > 0)
		{
			string[] parts = _data.Split('|');
			
			// The trailing '|' leaves an empty last element, which the length minus 3 bound skips.
			// For "s|a|b|i|n|5|" there are 7 parts, so the loop reads index 0 and index 3.
			for(int index = 0; index < (parts.Length-3); index+=3)
			{
				string type  = parts[index];
				string key   = Uri.UnescapeDataString(parts[index+1]);
				string value = Uri.UnescapeDataString(parts[index+2]);
				
				// A triple whose type tag is not s, f or i is ignored.
				if(type == "s")
				{
					stringValues.Add(key, value);
				}
				else if(type == "f")
				{
					floatValues.Add(key, float.Parse(value));
				}
				else if(type == "i")
				{
					intValues.Add(key, int.Parse(value));
				}
			}
		}
	}


}
