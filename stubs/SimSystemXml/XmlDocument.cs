// Stands in for the small XML reader in namespace Sim_System.Xml (XmlDocument, XmlNode, XmlNodeList), as a thin
// wrapper over System.Xml.
namespace Sim_System.Xml
{
    public class XmlNode
    {
        internal System.Xml.XmlNode node;

        internal XmlNode(System.Xml.XmlNode node) { this.node = node; }

        public string Name { get { return node.Name; } }

        public string InnerText { get { return node.InnerText; } }

        public XmlNodeList ChildNodes { get { return new XmlNodeList(node.ChildNodes); } }

        public XmlNode SelectSingleNode(string xpath)
        {
            System.Xml.XmlNode n = node.SelectSingleNode(xpath);
            return n == null ? null : new XmlNode(n);
        }
    }

    public class XmlNodeList
    {
        readonly System.Xml.XmlNodeList list;

        internal XmlNodeList(System.Xml.XmlNodeList list) { this.list = list; }

        public int Count { get { return list.Count; } }

        public XmlNode Item(int index)
        {
            System.Xml.XmlNode n = list.Item(index);
            return n == null ? null : new XmlNode(n);
        }
    }

    public class XmlDocument : XmlNode
    {
        public XmlDocument() : base(new System.Xml.XmlDocument { XmlResolver = null }) { }

        public void LoadXml(string xml) { ((System.Xml.XmlDocument)node).LoadXml(xml); }
    }
}
