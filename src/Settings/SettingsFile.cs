using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace odct.Settings
{
    /// <summary>
    /// Saves and restores settings to/from the an XML file.
    /// </summary>
    public class SettingsFile
    {
        /// <summary>
        /// Every section lives directly under this root element.
        /// </summary>
        private const string SettingsRootElementName = "Settings";
        private XmlDocument xmlSettings;
        private String dataRootDirectory = string.Empty;
        private String workingDirectory = string.Empty;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="fileName">Settings XML file to parse.</param>
        /// <param name="autoSave">Causes the file to be saved whenever it is edited.</param>
        public SettingsFile(string fileName, bool autoSave)
        {
            // FileName must be set before Initialize, which uses it to build the file path.
            FileName = fileName;
            AutoSave = autoSave;
            Initialize();
        }

        /// <summary>
        /// Name of the settings file.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Autosave property. If true, any changes to the settings are saved
        /// into the settings file before the method exits. If false, the changes
        /// must be saved manually via <see cref="Save"/>. 
        /// </summary>
        public bool AutoSave { get; set; }

        /// <summary>
        /// Enumerates all child nodes of the settings root.
        /// </summary>
        /// <param name="sectionKey">Section name (not used).</param>
        /// <returns>List of keys.</returns>
        public List<string> GetSectionKeys(string sectionKey)
        {
            // sectionKey is ignored; this lists the top-level sections, not the keys inside one.
            List<string> keys = new List<string>();

            foreach (XmlNode node in SettingsRootNode.ChildNodes)
                keys.Add(node.Name);

            return keys;
        }

        /// <summary>
        /// Get a setting <paramref name="key"/> in the specified <paramref name="section"/>.
        /// </summary>
        /// <param name="section">Section name</param>
        /// <param name="key">Key name</param>
        /// <param name="defaultValue">Default value; set to null if this value is unknown</param>
        /// <returns></returns>
        public string GetValue(string section, string key, string defaultValue = null)
        {
            string value = defaultValue;
            XmlNode sectionNode = GetSectionNode(section);
            if (sectionNode != null)
            {
                // key is treated as an XPath expression relative to the section, so names must be
                // valid XPath.
                XmlNode keyNode = sectionNode.SelectSingleNode(key);
                if (keyNode != null)
                    value = keyNode.InnerText;
            }
            return value;
        }

        public int GetIntValue(string section, string key, int defaultValue)
        {
            string value = GetValue(section, key);
            int result = defaultValue;
            // A missing value or text that will not parse gives defaultValue; e.g. "12x" returns
            // the default.
            if ((value != null) && (!int.TryParse(value, out result)))
                result = defaultValue;
            return result;
        }

        public bool GetBooleanValue(string section, string key, bool defaultValue)
        {
            string value = GetValue(section, key);
            bool result = defaultValue;
            if (value != null)
            {
                // Accepts true/yes/1 and false/no/0 in any case; anything else keeps defaultValue.
                if (StringComparer.InvariantCultureIgnoreCase.Compare(value, "true") == 0 ||
                    StringComparer.InvariantCultureIgnoreCase.Compare(value, "yes") == 0 ||
                    StringComparer.InvariantCultureIgnoreCase.Compare(value, "1") == 0)
                    result = true;
                else if (StringComparer.InvariantCultureIgnoreCase.Compare(value, "false") == 0 ||
                    StringComparer.InvariantCultureIgnoreCase.Compare(value, "no") == 0 ||
                    StringComparer.InvariantCultureIgnoreCase.Compare(value, "0") == 0)
                    result = false;
            }
            return result;
        }
        
        /// <summary>
        /// Change or delete an existing value.
        /// </summary>
        /// <param name="section">Section name.</param>
        /// <param name="key">Setting key to modify.</param>
        /// <param name="value">New value to set. To delete the key, set to <c>null</c>.</param>
        /// <returns>Returns <c>true</c> if the value was modified successfully, or <c>false</c> in 
        /// case of a failure.</returns>
        public bool SetValue(string section, string key, string value)
        {
            bool result = false;
            XmlNode sectionNode = GetSectionNode(section);
            // Missing section and key nodes are created first, even when the call goes on to
            // delete the key.
            if (sectionNode == null)
            {
                sectionNode = xmlSettings.CreateElement(section);
                SettingsRootNode.AppendChild(sectionNode);
            }
            XmlNode keyNode = sectionNode.SelectSingleNode(key);
            if (keyNode == null)
            {
                keyNode = xmlSettings.CreateElement(key);
                sectionNode.AppendChild(keyNode);
            }
            // Deleting leaves an empty section in place.
            if (value == null)
            {
                sectionNode.RemoveChild(keyNode);
                result = true;
            }
            else
            {
                keyNode.InnerText = value;
                result = true;
            }
            // With AutoSave on, every single change rewrites the whole file.
            if (AutoSave == true)
                Save();
            return result;
        }

        public bool SetIntValue(string section, string key, int value)
        {
            return SetValue(section, key, value.ToString());
        }

        public bool SetBooleanValue(string section, string key, bool value)
        {
            return SetValue(section, key, value ? "True" : "False");
        }

        /// <summary>
        /// Writes the settings to an XML file.
        /// </summary>
        public void Save()
        {
            // Configure the XmlWriter to produce a nice base of indentation and new lines
            XmlWriterSettings xmlSettings = new XmlWriterSettings();
            // UTF8Encoding.UTF8 writes a byte-order mark; the XML declaration is left out.
            xmlSettings.Encoding = System.Text.UTF8Encoding.UTF8;
            xmlSettings.Indent = true;
            xmlSettings.IndentChars = "    ";
            xmlSettings.NewLineHandling = NewLineHandling.Replace;
            xmlSettings.NewLineChars = "\r\n";
            xmlSettings.OmitXmlDeclaration = true;

            // Save the settings XML file
            using (XmlWriter xmlWriter = XmlWriter.Create(SettingsXmlFileName, xmlSettings))
            {
                // this is required here because the local writer settings hide the xmlSettings field.
                this.xmlSettings.Save(xmlWriter);
            }
        }

        /// <summary>
        /// Figures out the path to the settings file.
        /// </summary>
        private string SettingsXmlFileName
        {
            get
            {
                // Relative to the working directory captured when the object is built, not the
                // executable's location.
                return Path.Combine(DataDirectory, FileName);
            }
        }

        /// <summary>
        /// Fully qualifid path to the data directory.
        /// </summary>
        private string DataRootDirectory
        {
            get
            {
                return this.dataRootDirectory;
            }
        }

        public string OldDataDirectory
        {
            get
            {
                return DataDirectory;
            }

        }

        /// <summary>
        /// Path to the working directly.
        /// </summary>
        public string DataDirectory
        {
            get
            {
                return this.workingDirectory;
            }
        }

        private XmlNode SettingsRootNode
        {
            get
            {
                // Absolute XPath; returns null when the document has no Settings root.
                return xmlSettings.SelectSingleNode(String.Format("/{0}", SettingsRootElementName));
            }
        }

        /// <summary>
        /// Sets up the instance for use.
        /// </summary>
        private void Initialize()
        {
            // The directory must be known before the file is loaded, because the path depends on
            // it.
            DetermineWorkingDirectory();
            LoadOrCreateSettingsXmlFile();
        }

        private XmlNode GetSectionNode(string section)
        {
            return SettingsRootNode.SelectSingleNode(section);
        }

        /// <summary>
        /// Determines the value of <see cref="DataDirectory"/>.
        /// </summary>
        private void DetermineWorkingDirectory()
        {
            // Captured once; later changes to the current directory do not move the settings file.
            workingDirectory = Directory.GetCurrentDirectory();
        }

        /// <summary>
        /// Uses or creates the settings XML file.
        /// </summary>
        private void LoadOrCreateSettingsXmlFile()
        {
            xmlSettings = new XmlDocument();
            // A null resolver stops the loader from fetching external DTDs or entities.
            xmlSettings.XmlResolver = null;
            // Load the settings XML file, or create new XML settings document
            if (File.Exists(SettingsXmlFileName))
            {
                try
                {
                    xmlSettings.Load(SettingsXmlFileName);
                }
                catch
                {
                    // A file that cannot be parsed is discarded for empty settings, and AutoSave is
                    // turned off so that no change overwrites the user's file.
                    xmlSettings.RemoveAll();
                    AutoSave = false;
                }
            }
            // Ensure the settings file has a root node
            XmlNode rootNode = SettingsRootNode;
            // Covers a missing file, an unparsable file, and a file whose root has another name;
            // LoadXml replaces the whole document.
            if (rootNode == null)
            {
                string rootXml = String.Format("<{0} />", SettingsRootElementName);
                xmlSettings.LoadXml(rootXml);
            }
        }
    }
}
