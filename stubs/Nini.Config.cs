// Replacement for the Nini.Config library, which no registry here serves: only the members that
// RtdStockClient calls, reading Nini's XML form.
namespace Nini.Config
{
    using System.Collections.Generic;
    using System.Xml.Linq;

    /// <summary>
    /// A source of named config sections.
    /// </summary>
    public interface IConfigSource
    {
        /// <summary>
        /// Gets the sections by name.
        /// </summary>
        IDictionary<string, IConfig> Configs { get; }
    }

    /// <summary>
    /// One config section.
    /// </summary>
    public interface IConfig
    {
        /// <summary>
        /// Gets the value of a key, or the default when the key is absent.
        /// </summary>
        string Get(string key, string defaultValue);

        /// <summary>
        /// Gets the value of a key as an int, or the default when the key is absent.
        /// </summary>
        int GetInt(string key, int defaultValue);
    }

    /// <summary>
    /// Reads <c>&lt;Nini&gt;&lt;Section Name=""&gt;&lt;Key Name="" Value="" /&gt;</c> from a file.
    /// </summary>
    public class XmlConfigSource : IConfigSource
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="XmlConfigSource"/> class.
        /// </summary>
        public XmlConfigSource(string path)
        {
            foreach (XElement section in XDocument.Load(path).Root.Elements("Section"))
            {
                var config = new ConfigBase();
                foreach (XElement key in section.Elements("Key"))
                {
                    config.Values[(string)key.Attribute("Name")] = (string)key.Attribute("Value");
                }

                Configs[(string)section.Attribute("Name")] = config;
            }
        }

        /// <summary>
        /// Gets the sections by name.
        /// </summary>
        public IDictionary<string, IConfig> Configs { get; } = new Dictionary<string, IConfig>();
    }

    /// <summary>
    /// A config section held as key and value pairs.
    /// </summary>
    public class ConfigBase : IConfig
    {
        /// <summary>
        /// Gets the values by key.
        /// </summary>
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Gets the value of a key, or the default when the key is absent.
        /// </summary>
        public string Get(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        /// <summary>
        /// Gets the value of a key as an int, or the default when the key is absent.
        /// </summary>
        public int GetInt(string key, int defaultValue)
        {
            string value = Get(key, null);
            return value == null ? defaultValue : int.Parse(value);
        }
    }
}
