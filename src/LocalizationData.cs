/*
 * ScriptableObject holding a table from strings to string arrays. Unity cannot serialize a
 * Dictionary, so the table is copied into parallel key and value lists before saving and rebuilt
 * from them after loading.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LocalizationData", menuName = "LocalizationData")]
public class LocalizationData : ScriptableObject, ISerializationCallbackReceiver
{
	public TextAsset asset;
	
	public List<string> _keys = new List<string>();
	public List<StringArray> _values = new List<StringArray>();

	public Dictionary<string, string[]> _myDictionary = new Dictionary<string, string[]>();

	public void OnBeforeSerialize()
	{
	    _keys.Clear();
	    _values.Clear();

	    foreach(KeyValuePair<string , string[]> kvp in _myDictionary)
	    {
	        _keys.Add(kvp.Key);
	        _values.Add(new StringArray(kvp.Value));
	    }
	}

	public void OnAfterDeserialize()
	{
	    _myDictionary = new Dictionary<string, string[]>();

	    // Pairs beyond the shorter list are dropped, and a repeated key makes Add throw.
	    for(int i=0; i != System.Math.Min(_keys.Count , _values.Count); i++)
	        _myDictionary.Add(_keys[i], _values[i].data);
	}
}
