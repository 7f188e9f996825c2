/*
 * XML-mapped description of a vehicle: identity, text, unlock price, linked achievement and its
 * list of paint options.
 */
using UnityEngine;
using System.Xml.Serialization;


public class VehicleInfo
{
	[XmlAttribute("id")]
	public string Id;
    [XmlAttribute("name")]
    public string Name;
    [XmlAttribute("desc")]
    public string Description;
    [XmlAttribute("unlockPrice")]
    public int UnlockPrice;
    [XmlAttribute("achievement_id")]
    public SocialHelper.AchievementID AchievementID;

    /// <summary>
    /// Read from a Paints element holding one Paint child per entry.
    /// </summary>
    [XmlArray("Paints"), XmlArrayItem("Paint")]
	public VehiclePaintInfo[] paints;
}
