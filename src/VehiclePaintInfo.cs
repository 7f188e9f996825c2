/*
 * XML-mapped paint option with thumbnail, paint name and unlock price.
 */
using UnityEngine;
using System.Xml.Serialization;

public class VehiclePaintInfo
{
    [XmlAttribute("thumb")]
    public string Thumb;
    [XmlAttribute("paint")]
    public string Paint;
    [XmlAttribute("unlockPrice")]
    public int UnlockPrice;
}
