using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

public class URLVariables
{
	public Dictionary<string, List<string>> data;

	public URLVariables (string source = null)
	{
		data = new Dictionary<string, List<string>> ();

		if (source != null) {
			var separator = new char[] {
				'&'
			};
			var subseparator = new char[] {
				'='
			};
			var fields = source.Split (separator);

			foreach (var field in fields) {
				string[] pair = field.Split (subseparator, 2);
				string pairValue = pair.Length > 1 ? pair [1] : string.Empty;
				List<string> val = null;
				if (data.TryGetValue (pair [0], out val))
					data [pair [0]].Add (pairValue);
				else {
					val = new List<string> ();
					val.Add (pairValue);
					data.Add (pair [0], val);
				}
			}
		}
	}

	#region Reserved Variables
	public uint? checkSeq {
		get {
			return getSingleUintValue ("checkSeq", true);
		}
		set {
			setSingleUintValue ("checkSeq", value);
		}
	}

	public uint? seq {
		get {
			return getSingleUintValue ("seq", true);
		}
		set {
			setSingleUintValue ("seq", value);
		}
	}
	#endregion
	
	#region Setters and Getters
	public uint? getSingleUintValue (string key, bool inThrowExceptionIfMultipleValuesFound = false)
	{
		uint value;
		if (!uint.TryParse (getSingleValue (key, inThrowExceptionIfMultipleValuesFound), out value))
			return null;
		return value;
	}
	
	public int? getSingleIntValue (string key, bool inThrowExceptionIfMultipleValuesFound = false)
	{
		int value;
		if (!int.TryParse (getSingleValue (key, inThrowExceptionIfMultipleValuesFound), out value))
			return null;
		return value;
	}

	public bool tryGetSingleIntValue (string key, out int inResult)
	{
		if(!int.TryParse (getSingleValue (key, true), out inResult))
			return false;
		return true;
	}

	public bool tryGetSingleBoolValue (string key, out bool inResult)
	{
		if (!bool.TryParse (getSingleValue (key, true), out inResult))
			return false;
		return true;
	}

	public bool tryGetSingleValue(string key, out string inResult)
	{
		// value will be null if there is no match
		inResult = null;

		List<string> v = null;
		if (!data.TryGetValue (key, out v) || v.Count == 0)
			return false;
		if (v.Count > 1)
			throw new Exception ("URLVariables: Multiple values found in supposedly unique key (" + key + ")");
		
		inResult = v [0];
	
		return true;
	}

	public void setSingleUintValue (string key, uint? value, bool inThrowExceptionIfMultipleValuesFound = false)
	{
		setSingleValue (key, value == null ? null : value.ToString());
	}

	// Will throw an exception if requested and there are multiple values found for the key
	public string getSingleValue(string key, bool inThrowExceptionIfMultipleValuesFound = false)
	{
		// value will be null if there is no match
		List<string> v = null;
		if (!data.TryGetValue (key, out v))
			return null;
		if (v.Count == 0)
			return null;
		if (inThrowExceptionIfMultipleValuesFound && v.Count > 1)
			throw new Exception ("URLVariables: Multiple values found in supposedly unique key (" + key + ")");

		return v [0];
	}
	
	public void setSingleValue(string key, string value)
	{
		List<string> v = null;
		if (value == null) {
			if(data.ContainsKey(key))
				data.Remove(key);
		}
		// Are there any values aleady?
		else if (data.TryGetValue (key, out v)) {
			// Is the zero the entry exists, but has no value?
			if (v.Count > 0)
				v [0] = value;
			else
				data[key].Add(value);
		} else {
			v = new List<string> ();
			v.Add (value);
			data.Add (key, v);
		}
	}

	// null is returned if no key was found
	public List<string> getValues(string key, bool inThrowExceptionIfMultipleValuesFound = false)
	{
		// value will be null if there is no match
		List<string> v = null;
		if (!data.TryGetValue (key, out v))
			return null;
		return v;
	}

	public void setValues(string key, List<string> values)
	{
		data[key] = values;
	}



	public void AddField (string key, string value)
	{
		List<string> v = null;
		if (!data.TryGetValue (key, out v)) {
			v = new List<string>();
			data.Add(key, v);
		}
		v.Add (value);
	}
	#endregion
	
	#region Properties
	public WWWForm wwwForm {
		get {
			var wwwForm = new WWWForm ();
			foreach (var entry in data) {
				if (entry.Value.Count == 1) {
					
					// added encoding.utf8 otherwise if the data passed is a url, the url will be embedded in another url
					wwwForm.AddField (entry.Key, entry.Value [0], Encoding.UTF8);
				} else if (entry.Value.Count > 1) {
				
					foreach (var mv in entry.Value) {
						// added encoding.utf8 otherwise if the data passed is a url, the url will be embedded in another url
						wwwForm.AddField (entry.Key + "[]", mv, Encoding.UTF8);
					}
				}
			}
			return wwwForm;
		}
	}	
	#endregion
	
	#region Object Overrides
	public override string ToString ()
	{
		var result = string.Empty;
		foreach (var entry in data) {
			if (entry.Value.Count == 1) {
				result += entry.Key + " => " + entry.Value[0] + "\r\n";
			} else if (entry.Value.Count > 1) {
				foreach (var mv in entry.Value) {
					result += entry.Key + "[] => " + mv + "\r\n";
				}
			}
		}
		return result;
	}
	#endregion
	
}
