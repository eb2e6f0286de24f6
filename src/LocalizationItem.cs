/*
 * Key and Multiline are read as XML attributes, while value is read as an element named after the
 * field.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class LocalizationItem
{
    [XmlAttribute("Key")]
    public string key;
    [XmlAttribute("Multiline")]
    public bool multiline;
    public string value;
}
