/*
 * Serializable wrapper so Unity can store string arrays as list elements.
 */
using System;

[Serializable]
public class StringArray
{
	public string[] data;

	public StringArray(){}
	public StringArray(string[] values){ data = values;}

	public string this [int i]
	{
		get{ return data[i]; }
		set{ data[i] = value; }
	}

}
