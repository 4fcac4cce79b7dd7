/*
 * Loads an XML text asset, taken from an asset bundle when one holds it and from Resources
 * otherwise, and turns it into a tree of XmlDataItem nodes reachable through Data. Each node
 * groups its child elements by tag name in lists kept in document order, holds its attributes by
 * name, and keeps its text. A failed load sets HadLoadError and leaves Data as an empty root.
 */
using System.Collections.Generic;
using BrataRen.Framework.Services.AssetBundles;
using System.Xml;
using BrataRen.MergeDragons;
using UnityEngine;
using System.IO;

public class LoadedXmlData
{
    public bool HadLoadError;
    XmlDataItem mData = new XmlDataItem();
    public XmlDataItem Data
    {
        get { return mData; }
    }

    public LoadedXmlData(string xmlUnityResourcePath)
    {
        Object loadedData = null;
        IAssetBundleService bundleService = GGServices.GetAssetBundleService();
        if (bundleService != null)
        {
            // Bundled assets are looked up without the Levels/ folder prefix, so Levels/Forest_1
            // is asked for as Forest_1.
            string fileName = xmlUnityResourcePath.Replace("Levels/", string.Empty);
            if (bundleService.IsAssetBundled(fileName))
            {
                loadedData = bundleService.GetAsset<Object>(fileName);
            }
        }

        if (loadedData == null)
        {
            // Falls back to Resources when there is no bundle service, the asset is not bundled,
            // or the bundle returned nothing.
            loadedData = Resources.Load(xmlUnityResourcePath);
        }

        if (loadedData == null)
        {
            GuiManager.ErrorMessage("Could not find resource with name: " + xmlUnityResourcePath);
            HadLoadError = true;
            return;
        }

        // The asset must be a TextAsset. XmlResolver is set to null so that external references
        // such as a DTD are not resolved.
        XmlTextReader reader = new XmlTextReader(new StringReader((loadedData as TextAsset).text));
        reader.XmlResolver = null;

        BuildLoadedXmlData(reader);
    }
    void BuildLoadedXmlData(XmlTextReader reader)
    {
        // The root item is an unnamed container, and the document element becomes its first child.
        // For example, <a><b x="1"/><b/></a> gives Data.DataItems["a"][0].DataItems["b"] holding
        // two items, the first with attribute x.
        XmlDataItem currentDataItem = mData;
        while (reader.Read())
        {
            switch (reader.NodeType)
            {
                case XmlNodeType.Element:
                    XmlDataItem tempDataItem = new XmlDataItem();
                    tempDataItem.Parent = currentDataItem;
                    tempDataItem.Name = reader.Name;
                    // Read before stepping through the attributes, because the reader is then
                    // positioned on attribute nodes.
                    bool isEmptyElement = reader.IsEmptyElement;
                    if (currentDataItem.DataItems.ContainsKey(reader.Name))
                    {
                        currentDataItem.DataItems[reader.Name].Add(tempDataItem);
                    }
                    else
                    {
                        List<XmlDataItem> dataItemList = new List<XmlDataItem>();
                        dataItemList.Add(tempDataItem);
                        currentDataItem.DataItems.Add(reader.Name, dataItemList);
                    }
                    if (reader.HasAttributes)
                    {
                        while (reader.MoveToNextAttribute())
                        {
                            tempDataItem.Attributes.Add(reader.Name, reader.Value);
                        }
                    }

                    // A self-closing element produces no EndElement, so it must not become current
                    // or the siblings after it would nest under it.
                    if (!isEmptyElement)
                    {
                        currentDataItem = tempDataItem;
                    }
                    break;
                case XmlNodeType.Text:
                    // Replaces any earlier text of the same element; comment, CDATA and whitespace
                    // nodes match no case and are skipped.
                    currentDataItem.Text = reader.Value;
                    break;
                case XmlNodeType.EndElement:
                    currentDataItem = currentDataItem.Parent;
                    break;
            }
        }

        reader.Close();
    }
}
