/*
 * Holds the string table for the current language. Load parses an XML resource named after the
 * language, with an "items" root, into id/value pairs and replaces the whole table; Get reads from
 * it and Current reports the last language loaded.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public static class Locale
{
	static string locale = "en";

	public static string Current
	{
		get { return locale; }
	}

	static Dictionary<string, string> dictionary = new Dictionary<string, string>();

	/// <summary>
	/// A missing key is stored with an empty string and returned empty, so later lookups find it. A
	/// missing key containing "value" returns "empty" and is not stored.
	/// </summary>
	public static string Get( string key )
	{
		if( dictionary.ContainsKey( key ) )
		{
			return dictionary[key];
		}
		else
		{
			if( key.Contains("value") )
			{
				return "empty";
			}
			dictionary.Add( key, string.Empty );
			return dictionary[key];
		}
	}

	public static void Load( string lang )
	{
		XmlSerializer serializer = new XmlSerializer( typeof( LangItem[] ), new XmlRootAttribute() { ElementName = "items" } );
		TextAsset xmlText = Resources.Load<TextAsset>( lang );
		MemoryStream memoryStream = new MemoryStream( xmlText.bytes, false );
		XmlReader xmlReader = XmlReader.Create( memoryStream, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null } );
		LangItem[] items = (LangItem[])serializer.Deserialize( xmlReader );

		dictionary = new Dictionary<string, string>();
		foreach( var item in items )
		{
			if( !dictionary.ContainsKey( item.id ) )
			{
				dictionary.Add( item.id, item.value );
			}
			else
			{
				// When an id repeats, the later entry overwrites the earlier one.
				Debug.LogWarning( "dict contains key '" + item.id + "' last one will be used" );
				dictionary[item.id] = item.value;
			}
		}
		xmlReader.Close();
		memoryStream.Close();

		locale = lang;
	}
}
