/*
 * One id and value pair, both stored as XML attributes of its element by XmlSerializer.
 */
using System.Xml.Serialization;

public class LangItem
{
	[XmlAttribute]
	public string id;

	[XmlAttribute]
	public string value;
}
