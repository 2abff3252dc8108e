/*
 * Fetches a small XML document describing published program versions and answers questions about
 * it. The constructor loads the document at once from a location that settings can override. On
 * any load failure it substitutes an empty root element, so later lookups never see a missing
 * root. Values are read by section and key element names under that root, and typed helpers fall
 * back to a caller's default. GetVersionStatus compares the running assembly's version with the
 * "min" and "latest" entries of the "version" section, and reports the latest-version state
 * whenever the document has no entries.
 */
using System;

namespace odct.Settings {
  public class OdctVersion {
    // I'm making the XML value for root node configurable, because it might be too late to change in the future if it proves to be a terrible idea.
    private const string RootElementName = "xml";

    public const int LATEST_VERSION = 0;
    public const int NEW_VERSION_AVAILABLE = 1;
    public const int BELOW_MIN_VERSION = 2;

    private string dataRootDirectory = string.Empty;
    private string workingDirectory = string.Empty;

    private System.Xml.XmlDocument onlineXmlVersion;

    public OdctVersion() {
      Initialize();
    }

    public System.Collections.Generic.List<string> GetSectionKeys(string sectionKey) {
      System.Collections.Generic.List<string> sectionKeys = new System.Collections.Generic.List<string>();

      foreach (System.Xml.XmlNode node in RootNode.ChildNodes) {
        sectionKeys.Add(node.Name);
      }

      return sectionKeys;
    }

    /// <summary>
    /// section and key are used as XPath expressions relative to the root. A missing section or key
    /// returns defaultValue, while a key element that exists but is empty returns an empty string.
    /// </summary>
    public string GetValue(string section, string key, string defaultValue = null) {
      string value = defaultValue;

      System.Xml.XmlNode sectionNode = GetSectionNode(section);
      if (sectionNode != null) {
        System.Xml.XmlNode keyNode = sectionNode.SelectSingleNode(key);
        if (keyNode != null) {
          value = keyNode.InnerText;
        }
      }

      return value;
    }

    public int GetIntValue(string section, string key, int defaultValue) {
      string value = GetValue(section, key);
      int result = defaultValue;

      // A missing value keeps the default. TryParse overwrites result with 0 when parsing fails,
      // which is why the default is assigned again below.
      if (value != null) {
        if (!int.TryParse(value, out result)) {
          // for whatever reason, it wasn't in a format parseable as an int, so we'll just use the default value
          result = defaultValue;
        }
      }

      return result;
    }

    public bool GetBooleanValue(string section, string key, bool defaultValue) {
      string value = GetValue(section, key);
      bool result = defaultValue;

      if (value != null) {
        // Accepts true, yes or 1, and false, no or 0, in any letter case; any other text, such as
        // "maybe", keeps defaultValue.
        if (0 == System.StringComparer.InvariantCultureIgnoreCase.Compare(value, "true")
        || 0 == System.StringComparer.InvariantCultureIgnoreCase.Compare(value, "yes")
        || 0 == System.StringComparer.InvariantCultureIgnoreCase.Compare(value, "1")) {
          result = true;
        } else if (0 == System.StringComparer.InvariantCultureIgnoreCase.Compare(value, "false")
        || 0 == System.StringComparer.InvariantCultureIgnoreCase.Compare(value, "no")
        || 0 == System.StringComparer.InvariantCultureIgnoreCase.Compare(value, "0")) {
          result = false;
        }
      }

      return result;
    }

    private string XmlLocation { get { return OdctSettings.Instance.GetValue("Debug", "VersionUriOverride", "https://tools.example/noauth/odct/version.xml"); } }
    private System.Xml.XmlNode RootNode { get { return onlineXmlVersion.SelectSingleNode(string.Format("/{0}", RootElementName)); } }

    private void Initialize() {
      DetermineWorkingDirectory();
      LoadXml();
    }

    private System.Xml.XmlNode GetSectionNode(string section) {
      return RootNode.SelectSingleNode(section);
    }

    private void DetermineWorkingDirectory() {
      workingDirectory = System.IO.Directory.GetCurrentDirectory();
    }

    private void LoadXml() {
      // XmlTextReader accepts either a URL or a file path, so the override setting can also point
      // at a local file.
      System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(XmlLocation);
      // DTDs are refused, so a document that declares one fails to load and takes the fallback
      // path below.
      reader.DtdProcessing = System.Xml.DtdProcessing.Prohibit;

      // Load the XML doc from the this object's file name.
      onlineXmlVersion = new System.Xml.XmlDocument();
      try {
        onlineXmlVersion.Load(reader);
      } catch {
        // Clears anything partly loaded, so the root check below rebuilds an empty "xml" root.
        onlineXmlVersion.RemoveAll();
      } finally {
        reader.Close();
      }

      System.Xml.XmlNode rootNode = RootNode;
      if (rootNode == null) {
        // Create a default xml object.
        string defText = string.Format("<{0} />", RootElementName);
        onlineXmlVersion.LoadXml(defText);
      }
    }

    public Version GetAssemblyVersion(System.Reflection.Assembly assembly) {
      System.Reflection.AssemblyName assemblyName = assembly.GetName();
      return GetAssemblyVersion(assemblyName);
    }

    public Version GetAssemblyVersion(string assemblyName) {
      Version result = null;
      try {
        System.Reflection.AssemblyName newAsmName = System.Reflection.AssemblyName.GetAssemblyName(assemblyName);
        result = GetAssemblyVersion(newAsmName);
      } catch {
        result = new Version(0, 0, 0, 0);
      }
      return result;
    }

    private Version GetAssemblyVersion(System.Reflection.AssemblyName assemblyName) {
      Version result = null;
      if (assemblyName != null) {
        result = assemblyName.Version;
      }
      return result;
    }

    public string GetAssemblyCompany(System.Reflection.Assembly assembly) {
      string result = string.Empty;

      if (assembly != null) {
        object[] attributes = assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), false);
        if (attributes.Length > 0) {
          result = ((System.Reflection.AssemblyCompanyAttribute)attributes[0]).Company;
        }
      }

      return result;
    }

    public Version GetVersion() {
      return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
    }

    public bool IsAccessible() {
      // The fallback empty root has no children, so a failed download makes this false.
      return (onlineXmlVersion != null) && (RootNode != null) && (RootNode.ChildNodes.Count > 0);
    }

    public Version Minimum {
      get {
        return new Version(GetValue("version", "min", "0.0.0.0"));
      }
    }

    public Version Latest {
      get {
        return new Version(GetValue("version", "latest", "0.0.0.0"));
      }
    }

    public bool IsBelowMinimum() { return GetVersion() < Minimum; }
    public bool IsBelowLatest() { return GetVersion() < Latest; }
    public int GetVersionStatus() {
      int result = LATEST_VERSION;

      if (IsAccessible()) {
        if (IsBelowMinimum()) {
          result = BELOW_MIN_VERSION;
        } else if (IsBelowLatest()) {
          result = NEW_VERSION_AVAILABLE;
        }
      }

      return result;
    }
  }
}
