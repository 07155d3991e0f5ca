/*
 * Wraps an XmlDocument tied to a file path. Instances come only from CreateXML or Open, which set
 * the path that the parameterless Save writes back to. Open loads an existing file or, when asked,
 * builds a new document that holds just an XML declaration; the other members read and edit nodes
 * of that one document. Errors while creating or opening reach the caller, while Save reports them
 * as false.
 */
using System;
using System.Text;
using System.Xml;

namespace JalmeRel.UtilityLayer
{
    public class utilXML : IDisposable
    {
        /// <summary>
        /// Empty: the instance holds only a path and an in-memory document, with nothing to
        /// release.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// 讀取的XML檔路徑
        /// </summary>
        private string FilePath = null;
        private XmlDocument MyDoc = null;

        #region 初始化、創建、讀取等檔案動作
        private utilXML()
        {
            MyDoc = new XmlDocument();
            // With XmlResolver set to null, Load does not fetch external DTDs or entities that the
            // file refers to.
            MyDoc.XmlResolver = null;
        }

        /// <summary>
        /// 建立一個新的XML檔
        /// </summary>
        /// <param name="FilePath">XML檔的路徑</param>
        public static utilXML CreateXML(string FilePath)
        {
            try
            {
                utilXML myXML = new utilXML();
                myXML.FilePath = FilePath;
                myXML.MyDoc = new XmlDocument();

                XmlDeclaration xmldecl;
                // The declaration gives version 1.0, an encoding taken from UTF8.BodyName and
                // standalone yes; the document has no root element until one is appended.
                xmldecl = myXML.MyDoc.CreateXmlDeclaration("1.0", System.Text.Encoding.UTF8.BodyName, "yes");

                myXML.MyDoc.AppendChild(xmldecl);

                return myXML;
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 開啟XML檔案，讀入至記簿體
        /// </summary>
        /// <param name="FilePath">XML檔的路徑</param>
        public static utilXML Open(string FilePath)
        {
            return Open(FilePath, false);
        }

        /// <summary>
        /// 開啟XML檔案，讀入至記簿體。不存在即建立一個
        /// </summary>
        /// <param name="FilePath">XML檔的路徑</param>
        /// <param name="IsCreateXML">不存在時是否建立</param>
        public static utilXML Open(string FilePath, bool IsCreateXML)
        {
            try
            {
                utilXML utilXML = null;
                // When the file is missing and IsCreateXML is false, the result is null, so
                // callers must check it.
                if (System.IO.File.Exists(FilePath))
                {
                    utilXML = new utilXML();
                    //項目路徑
                    utilXML.FilePath = FilePath;

                    // Load runs after FilePath is set; a malformed file throws XmlException, which
                    // is rethrown.
                    utilXML.MyDoc.Load(FilePath);
                }
                else if (IsCreateXML)
                    utilXML = CreateXML(FilePath);

                return utilXML;
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 儲存資料到目前開啟之檔案中
        /// </summary>
        public bool Save()
        {
            bool b = false;
            try
            {
                // The result is true only when MyDoc.Save returns without throwing; a failure is
                // logged through utilLogs and yields false.
                b = true;

                MyDoc.Save(FilePath);
            }
            catch (Exception err)
            {
                b = false;
                utilLogs.WriterMessage("utilXML", "Save:" + err.ToString().Trim());
            }
            return b;
        }

        /// <summary>
        /// 儲存資料到指定路徑的檔案中
        /// </summary>
        public bool Save(string FilePath)
        {
            bool b = false;
            try
            {
                b = true;

                // Writes to the given path without changing the stored FilePath, and any error is
                // dropped without logging.
                MyDoc.Save(FilePath);
            }
            catch
            {
                b = false;
            }
            return b;
        }

        /// <summary>
        /// 建立當前XML的一個複本。
        /// </summary>
        public System.Xml.XmlNode Clone()
        {
            // The clone is a deep copy of the whole document, detached from this instance, so
            // later edits here do not reach it.
            return MyDoc.Clone();
        }
        #endregion

        /// <summary>
        /// 取得頂層 XMLElement 物件
        /// </summary>
        public XmlElement DocumentElement
        {
            get
            {
                return MyDoc.DocumentElement;
            }
        }

        /// <summary>
        /// Element節點集合
        /// </summary>
        public XmlNodeList ChildNodes
        {
            get
            {
                return MyDoc.ChildNodes;
            }
            // Assigning removes every existing node, including the declaration, and then appends
            // the imported copies in the order given.
            set
            {
                // The nodes may belong to this document, so they are copied before it is cleared.
                XmlNode[] Nodes = new XmlNode[value.Count];
                for (int i = 0; i < Nodes.Length; i++)
                    Nodes[i] = MyDoc.ImportNode(value[i], true);
                MyDoc.RemoveAll();
                //首先清除所有子節點
                //Loop through all the child nodes of the selected node

                foreach (XmlNode MyNode in Nodes)
                {
                    //和要加入的子節點
                    MyDoc.AppendChild(MyNode);
                }
            }
        }

        /// <summary>
        /// 添加結點
        /// </summary>
        /// <param name="xmlNodeType">XML類型</param>
        /// <param name="Name">名稱</param>
        /// <param name="namespaceURI">命名空間</param>
        public XmlNode AppendChild(XmlNodeType xmlNodeType, string Name, string namespaceURI)
        {
            // The node goes directly under the document, so adding a second element there throws,
            // because a document allows only one root element.
            XmlNode MyXmlNode = MyDoc.CreateNode(xmlNodeType, Name, namespaceURI);
            MyDoc.AppendChild(MyXmlNode);
            return MyXmlNode;
        }

        /// <summary>
        /// 添加結點
        /// </summary>
        /// <param name="ParentXmlNode">父 XmlNode</param>
        /// <param name="xmlNodeType">XML類型</param>
        /// <param name="Name">名稱</param>
        /// <param name="namespaceURI">命名空間</param>
        public XmlNode AppendChild(XmlNode ParentXmlNode, XmlNodeType xmlNodeType, string Name, string namespaceURI)
        {
            // The node is created by the parent's owner document so it can be inserted there; an
            // attribute goes into the parent's Attributes collection, and any other node type goes
            // into its children.
            XmlNode MyXmlNode = ParentXmlNode.OwnerDocument.CreateNode(xmlNodeType, Name, namespaceURI);

            if (xmlNodeType == XmlNodeType.Attribute)
                ParentXmlNode.Attributes.Append((XmlAttribute)MyXmlNode);
            else
                ParentXmlNode.AppendChild(MyXmlNode);

            return MyXmlNode;
        }

        public void Attribute(XmlNode ParentXmlNode, string Name, string Value)
        {
            // An existing attribute gets its value overwritten; otherwise a new attribute is
            // created on the owner document, added, and then given the value.
            if (ParentXmlNode.Attributes[Name] != null)
            {
                ParentXmlNode.Attributes[Name].Value = Value;
            }
            else
            {
                XmlAttribute xmlAtt = ParentXmlNode.OwnerDocument.CreateAttribute(Name);
                ParentXmlNode.Attributes.InsertBefore(xmlAtt, null);
                xmlAtt.Value = Value;
            }
        }


        /// <summary>
        /// 搜尋第一個元素名稱匹配的XmlNodeList
        /// </summary>
        /// <param name="TagName">搜尋名稱</param>
        /// <param name="IsCreateElement">不存在隱則新增</param>
        public XmlNodeList GetElementsByTagName(string TagName, bool IsCreateElement)
        {
            // The tag is matched at any depth, and the returned list is live, so it reflects later
            // edits to the document.
            XmlNodeList MyNodeList = MyDoc.GetElementsByTagName(TagName);

            // Creating the element appends it under the root element, or as the root when there is
            // none yet.
            if ((MyNodeList == null || MyNodeList.Count == 0) & IsCreateElement)
            {
                ((XmlNode)MyDoc.DocumentElement ?? MyDoc).AppendChild(MyDoc.CreateElement(TagName));
                // The search is run again so the returned list holds the element just created.
                MyNodeList = MyDoc.GetElementsByTagName(TagName);
            }

            return MyNodeList;
        }
    }
}
