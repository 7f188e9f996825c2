/*
 * XML-serialized root holding the Maps, Vehicles and Drivers lists, with elements named Map,
 * Vehicle and Driver.
 */
using System.Xml.Serialization;

[XmlRoot("DataSettings")]
public class DataSettings
{
	[XmlArray("Maps")]
	[XmlArrayItem("Map")]
	public MapInfo[] maps;

	[XmlArray("Vehicles")]
	[XmlArrayItem("Vehicle")]
	public VehicleInfo[] cars;

	[XmlArray("Drivers")]
	[XmlArrayItem("Driver")]
	public DriverInfo[] drivers;
}
