using System;
using System.IO;
using System.Security;
using Mono.Xml;

namespace Mono.Xml
{
    /// <summary>Reads and writes SecurityElement xml files.</summary>
    public static class MonoXmlUtils
    {
        /// <summary>The parsed file, or null when it does not exist.</summary>
        public static SecurityParser LoadXml(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            SecurityParser parser = new SecurityParser();
            parser.LoadXml(File.ReadAllText(path));
            return parser;
        }

        public static void SaveXml(string path, SecurityElement root)
        {
            if (string.IsNullOrEmpty(path) || root == null)
                return;
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            File.WriteAllText(path, root.ToString());
        }
    }
}

namespace MapElement
{
    /// <summary>SecurityElement helpers.</summary>
    public static class SecurityElementEx
    {
        /// <summary>Sets attribute `name` (replacing its value when it exists; the value is xml-escaped).</summary>
        public static void SetAttribute(SecurityElement element, string name, string value)
        {
            if (element == null || string.IsNullOrEmpty(name))
                return;
            string escaped = SecurityElement.Escape(value ?? string.Empty);
            if (element.Attributes != null && element.Attributes.Contains(name))
                element.Attributes[name] = escaped;
            else
                element.AddAttribute(name, escaped);
        }
    }
}
