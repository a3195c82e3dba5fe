using UnityEngine;

//-----------------------------------------------------------------------------
// ModelClass is a generic object for sharing functionality between model classes.
//-----------------------------------------------------------------------------
public abstract class ModelClass<type>
{
	/// <summary>
	/// Returns a type instance built from the JSON string s.
	/// </summary>
	public abstract type fromJSON( string s );
	public abstract string toJSON();
}
