/*
 * Holds the language choice and the classes that XmlSerializer fills from AppConfig.xml. The
 * language is saved and read as the enum member's name in the info element's langauge attribute,
 * through BundleManager.
 */
using System;
using System.Xml.Serialization;

/// <summary>
/// 语言设置和 AppConfig.xml 数据结构
/// </summary>
public class BaseData
{
    /// <summary>
    /// 语言，下拉框序号 = 值 - 1
    /// </summary>
    public enum LanguageType
    {
        /// <summary>
        /// The static language field keeps this value until code assigns another.
        /// </summary>
        None = 0,
        Chinese = 1,
        English = 2,
        Spanish = 3,
    }

    /// <summary>
    /// 当前语言
    /// </summary>
    public static LanguageType language = LanguageType.None;

    /// <summary>
    /// 读取保存的语言（AppConfig info.langauge）
    /// </summary>
    public static LanguageType GetGameLanguage()
    {
        // Enum.Parse takes a member name such as "English" and returns 2. A string that names no
        // member throws.
        return (LanguageType)Enum.Parse(typeof(LanguageType), BundleManager.GetAppConfig().info.langauge);
    }

    /// <summary>
    /// 保存语言，下次启动不再弹出语言界面
    /// </summary>
    public static void SetGameLanguage(LanguageType type)
    {
        // ToString writes the member name, the form that GetGameLanguage parses back.
        BundleManager.SetLanguage(type.ToString());
    }

    /// <summary>
    /// The file's root element is data, and info is a child element whose values are all
    /// attributes.
    /// </summary>
    [XmlRoot("data")]
    public class AppData
    {
        [XmlElement("info")]
        public AppInfo info;
    }

    public class AppInfo
    {
        [XmlAttribute("appId")]
        public int appId;
        [XmlAttribute("appName")]
        public string appName;
        [XmlAttribute("appVersion")]
        public string appVersion;       //a.b.c.d，第4位为资源版本
        [XmlAttribute("runtimePlatform")]
        public string runtimePlatform;  //资源包目录
        /// <summary>
        /// The attribute name must match the XML exactly as spelled here.
        /// </summary>
        [XmlAttribute("langauge")]
        public string langauge;
        [XmlAttribute("versionUrl")]
        public string versionUrl;
        [XmlAttribute("assetsUrl")]
        public string assetsUrl;
        [XmlAttribute("aboutUrl")]
        public string aboutUrl;
        [XmlAttribute("cdkeyUrl")]
        public string cdkeyUrl;
        /// <summary>
        /// XmlSerializer reads these bools from "true", "false", "1" or "0".
        /// </summary>
        [XmlAttribute("isUpdate")]
        public bool isUpdate;
        [XmlAttribute("isBle")]
        public bool isBle;
        [XmlAttribute("isKey")]
        public bool isKey;
        [XmlAttribute("isLogic")]
        public bool isLogic;
        [XmlAttribute("isChina")]
        public bool isChina;
    }
}
