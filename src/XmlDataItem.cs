using System.Collections.Generic;

// One element of a loaded XML file (LoadedXmlData): its name, attributes, text, and child elements by name.
public class XmlDataItem
{
    public string Name = string.Empty;
    public string Text = string.Empty;
    public XmlDataItem Parent;
    public Dictionary<string, string> Attributes = new Dictionary<string, string>();
    public Dictionary<string, List<XmlDataItem>> DataItems = new Dictionary<string, List<XmlDataItem>>();

    public int AttributeInt32(string name) { return int.Parse(Attributes[name], System.Globalization.CultureInfo.InvariantCulture); }

    public override string ToString() { return Name; }
}
