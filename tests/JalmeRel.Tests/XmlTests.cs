/*
 * Runs utilXML from start to finish. It builds a document in a temporary file, checks attribute
 * overwriting and tag lookup, saves the file and reopens it, then swaps in another document's
 * nodes.
 */
using System;
using System.IO;
using System.Xml;
using JalmeRel.UtilityLayer;
using Xunit;

namespace JalmeRel.Tests
{
    public class XmlTests
    {
        [Fact]
        public void BuildSaveOpenAndReplaceChildNodes()
        {
            string FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            using (utilXML Xml = utilXML.CreateXML(FilePath))
            {
                XmlNode Shop = Xml.AppendChild(XmlNodeType.Element, "Shop", "");
                XmlNode Item = Xml.AppendChild(Shop, XmlNodeType.Element, "Item", "");
                Xml.Attribute(Item, "Name", "茶");
                // Setting Name twice is expected to leave one attribute with the later value,
                // which the reopened file reads back.
                Xml.Attribute(Item, "Name", "Tea");
                Assert.Single(Xml.GetElementsByTagName("Item", false));
                // No Price element was added, so the true flag must create one under the root Shop
                // for this lookup to succeed.
                Assert.Equal("Shop", Xml.GetElementsByTagName("Price", true)[0].ParentNode.Name);
                Assert.True(Xml.Save());
            }
            // A path that does not exist is expected to give null rather than throw.
            Assert.Null(utilXML.Open(FilePath + ".missing"));
            using (utilXML Xml = utilXML.Open(FilePath))
            {
                Assert.Equal("Tea", Xml.DocumentElement["Item"].GetAttribute("Name"));
                XmlDocument Other = new XmlDocument();
                Other.LoadXml("<Menu><Dish/></Menu>");
                // Assigning another document's nodes is expected to replace the whole content,
                // leaving Menu as the only root.
                Xml.ChildNodes = Other.ChildNodes;
                Assert.Equal("Menu", Xml.DocumentElement.Name);
                Assert.Single(Xml.ChildNodes);
                // Assigning the collection to itself must keep the content intact, as the OuterXml
                // check confirms.
                Xml.ChildNodes = Xml.ChildNodes;
                Assert.Equal("<Menu><Dish /></Menu>", Xml.DocumentElement.OuterXml);
            }
        }
    }
}
