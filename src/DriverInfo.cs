/*
 * Holds a driver's name, written by XmlSerializer as a name attribute.
 */
using System.Xml.Serialization;

public class DriverInfo
{
	[XmlAttribute("name")]
	public string Name;

	public DriverInfo()
	{
	}
	
}
