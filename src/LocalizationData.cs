/*
 * XML root mapping a Localization element whose Items element holds Item entries.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[XmlRoot("Localization")]
public class LocalizationData
{
    [XmlArray("Items")]
    [XmlArrayItem("Item")]
    public LocalizationItem[] items;
}
