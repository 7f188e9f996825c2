/*
 * Map record read from XML attributes: id, name, two info lines, unlock event and unlock prize.
 */
using System.Xml.Serialization;

public class MapInfo
{
	[XmlAttribute("id")]
	public string Id;

	[XmlAttribute("name")]
	public string Name;

	[XmlAttribute("info1")]
	public string InfoTop;

	[XmlAttribute("info2")]
	public string InfoBottom;

	[XmlAttribute("unlockEvent")]
	public int UnlockEvent;

	[XmlAttribute("unlockPrize")]
	public int UnlockPrize;
}
