// Stand-in for Mono.Xml.SecurityParser: reads XML text into a System.Security.SecurityElement
// tree (attribute values and text kept escaped, as Mono's parser does).
using System.IO;
using System.Security;
using System.Xml;

namespace Mono.Xml
{
	public class SecurityParser
	{
		SecurityElement root;

		public SecurityParser() { }

		/// <summary>Parses the XML text; ToXml then gives its root element.</summary>
		public void LoadXml(string xml)
		{
			root = null;
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.IgnoreComments = true;
			settings.IgnoreProcessingInstructions = true;
			System.Collections.Generic.Stack<SecurityElement> stack = new System.Collections.Generic.Stack<SecurityElement>();
			using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
			{
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
						{
							SecurityElement el = new SecurityElement(reader.Name);
							if (reader.HasAttributes)
							{
								while (reader.MoveToNextAttribute())
									el.AddAttribute(reader.Name, SecurityElement.Escape(reader.Value));
								reader.MoveToElement();
							}
							if (stack.Count > 0) stack.Peek().AddChild(el);
							else root = el;
							if (!reader.IsEmptyElement) stack.Push(el);
							break;
						}
						case XmlNodeType.EndElement:
							if (stack.Count > 0) stack.Pop();
							break;
						case XmlNodeType.Text:
						case XmlNodeType.CDATA:
							if (stack.Count > 0) stack.Peek().Text = SecurityElement.Escape(reader.Value);
							break;
					}
				}
			}
		}

		public SecurityElement ToXml() { return root; }
	}
}
