// Stand-in for NetApp.Manage.NaElement (see NaServer.cs): one element of an XML API request or answer.
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace NetApp.Manage
{
    public class NaElement
    {
        private readonly string name;
        private string content;
        private readonly List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();
        private readonly List<NaElement> children = new List<NaElement>();

        public NaElement(string name)
        {
            this.name = name;
        }

        public NaElement(string name, string content)
        {
            this.name = name;
            this.content = content;
        }

        public string GetName() { return name; }

        public string GetContent() { return content; }

        public string GetAttr(string attributeName)
        {
            foreach (KeyValuePair<string, string> attribute in attributes)
            {
                if (attribute.Key == attributeName) return attribute.Value;
            }
            return null;
        }

        public void AddChildElement(NaElement child)
        {
            children.Add(child);
        }

        public void AddNewChild(string childName, string childContent)
        {
            children.Add(new NaElement(childName, childContent));
        }

        /// <summary>A new list of the child elements; empty when there are none.</summary>
        public List<NaElement> GetChildren()
        {
            return new List<NaElement>(children);
        }

        public NaElement GetChildByName(string childName)
        {
            return children.Find(child => child.name == childName);
        }

        public string GetChildContent(string childName)
        {
            NaElement child = GetChildByName(childName);
            return child == null ? null : child.content;
        }

        public int GetChildIntValue(string childName, int defaultValue)
        {
            int value;
            return int.TryParse(GetChildContent(childName), out value) ? value : defaultValue;
        }

        public long GetChildLongValue(string childName, long defaultValue)
        {
            long value;
            return long.TryParse(GetChildContent(childName), out value) ? value : defaultValue;
        }

        public override string ToString()
        {
            StringBuilder xml = new StringBuilder();
            Write(xml, null, "");
            return xml.ToString();
        }

        /// <summary>The element as XML, one element a line, each level indented by a tab.</summary>
        public string ToPrettyString(string indent)
        {
            StringBuilder xml = new StringBuilder();
            Write(xml, "\n", indent);
            return xml.ToString();
        }

        private void Write(StringBuilder xml, string newline, string indent)
        {
            xml.Append(indent).Append('<').Append(name);
            foreach (KeyValuePair<string, string> attribute in attributes)
            {
                xml.AppendFormat(" {0}=\"{1}\"", attribute.Key, Escape(attribute.Value));
            }
            xml.Append('>');
            if (children.Count == 0)
            {
                xml.Append(Escape(content ?? ""));
            }
            else
            {
                xml.Append(newline);
                foreach (NaElement child in children)
                {
                    child.Write(xml, newline, newline == null ? "" : indent + "\t");
                }
                xml.Append(indent);
            }
            xml.Append("</").Append(name).Append('>').Append(newline);
        }

        internal static string Escape(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }

        internal static NaElement FromXml(XmlElement source)
        {
            NaElement element = new NaElement(source.LocalName);
            foreach (XmlAttribute attribute in source.Attributes)
            {
                if (attribute.Name.StartsWith("xmlns")) continue;
                element.attributes.Add(new KeyValuePair<string, string>(attribute.LocalName, attribute.Value));
            }
            foreach (XmlNode node in source.ChildNodes)
            {
                if (node is XmlElement)
                {
                    element.children.Add(FromXml((XmlElement)node));
                }
            }
            if (element.children.Count == 0)
            {
                element.content = source.InnerText;
            }
            return element;
        }
    }
}
