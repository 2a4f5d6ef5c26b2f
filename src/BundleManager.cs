/*
 * Keeps a saved XML app configuration, keeps local AssetBundle files in step with a bundle list,
 * and loads assets and scenes out of those bundles. LoadType picks one of three source modes, and
 * the path helpers, the update run and the loaders all branch on it. StartUpdateAllBundles runs
 * UpdateAllBundle as a coroutine. That run syncs AppConfig.xml into the persistent data folder,
 * gets the versioned BundleInfo file, compares CRCs to list stale bundles, copies or downloads
 * them, and then reads the AssetBundleManifest. The loaders need that manifest and the info list
 * to be set first, and they share the static m_LoadedAssetBundles cache keyed by bundle name.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class BundleManager : FrameworkManager<BundleManager>
{
    /// <summary>
    /// Root element "data" of the bundle list file, which holds one "item" element per bundle.
    /// </summary>
    [XmlRoot("data")]
    public class BundleInfoData
    {
        [XmlElement("item")]
        public BundleInfoItem[] itemList;
    }
    /// <summary>
    /// One bundle entry. name is a path relative to the bundle folder. CheckLocalAsset compares crc
    /// with Utils.CalcCRC of the local file, and DownloadUrlAsset appends crc to download URL
    /// names.
    /// </summary>
    public class BundleInfoItem
    {
        [XmlAttribute("index")]
        public int index;
        [XmlAttribute("name")]
        public string name;
        [XmlAttribute("version")]
        public uint version;
        [XmlAttribute("crc")]
        public uint crc;
    }
    /// <summary>
    /// Cache entry in m_LoadedAssetBundles. assetBundle may be null for a placeholder that holds
    /// only its list entry. referencedCount goes up once per finished coroutine load and is never
    /// lowered in this class.
    /// </summary>
    public class AssetBundleInfo
    {
        public BundleInfoItem info;
        public AssetBundle assetBundle;
        public int referencedCount;

        /// <summary>
        /// With a null bundle nothing is set, so assetBundle stays null and referencedCount stays
        /// 0, which the loaders treat as not yet loaded.
        /// </summary>
        public AssetBundleInfo(AssetBundle bundle = null)
        {
            if (bundle != null)
            {
                assetBundle = bundle;
                referencedCount = 0;
            }
        }
    }

    /// <summary>
    /// Editor mode skips bundles, Temp mode reads built bundles from the project's AssetBundles
    /// folder, and Local mode reads from the persistent data folder.
    /// </summary>
    public enum LoadPathType
    {
        Editor,
        Temp,
        Local
    }

    /// <summary>
    /// Mode used on platforms other than iOS, Android and the Windows player; it starts as Temp.
    /// </summary>
    private static LoadPathType m_LoadPathType = LoadPathType.Temp;

    /// <summary>
    /// Player builds on iOS, Android and Windows always get Local; every other platform, the editor
    /// included, gets m_LoadPathType.
    /// </summary>
    public static LoadPathType LoadType()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            return LoadPathType.Local;
        }
        return m_LoadPathType;
    }
    // 编辑器模式加载类型
    public static string EditorLoadPathType
    {
        // Kept as a string in PlayerPrefs under the key m_LoadPathType, with the text "Editor" as
        // the default; LoadType does not read it.
        get { return PlayerPrefs.GetString("m_LoadPathType", LoadPathType.Editor.ToString()); }
        set { PlayerPrefs.SetString("m_LoadPathType", value); }
    }

    public enum UpdateResultType
    {
        Successful,
        Failed
    }

    /// <summary>
    /// Callback type for the coroutine LoadObject; it receives the loaded asset and is invoked only
    /// when that asset was found.
    /// </summary>
    public delegate void ResLoadDelegate(UnityEngine.Object obj);

    private bool m_Updating;                              // 是否正在更新
    private UpdateResultType m_UpdateResult;              // 更新结果

    public bool Updating { get { return m_Updating; } }
    public UpdateResultType UpdateResult { get { return m_UpdateResult; } }

    /// <summary>
    /// Static cache of bundles by bundle name, shared by the async and sync loaders; after
    /// OnApplicationQuit it is null.
    /// </summary>
    private static Dictionary<string, AssetBundleInfo> m_LoadedAssetBundles = new Dictionary<string, AssetBundleInfo>();
    /// <summary>
    /// Entries from the current BundleInfo file. It stays empty until an update pass reads that
    /// file, so name lookups return null before then.
    /// </summary>
    private static BundleInfoItem[] m_InfoList = new BundleInfoItem[0];
    /// <summary>
    /// Stale or missing bundles found by CheckLocalAsset and consumed by DownloadUrlAsset.
    /// </summary>
    private static List<BundleInfoItem> m_DownloadInfoList = new List<BundleInfoItem>();

    // app_data存储全局的配置文件
    private static BaseData.AppData m_AppData;
    /// <summary>
    /// Re-reads the file on every call unless update is false and a copy is already cached. Local
    /// mode reads the persistent copy and other modes read the one in StreamingAssets. If the file
    /// is absent, the previous cached value is kept. If the file fails to parse, Deserialize yields
    /// null and that null replaces the cache.
    /// </summary>
    public static BaseData.AppData GetAppConfig(bool update = true, bool editor = false)
    {
        if (m_AppData == null || update)
        {
            string path = string.Empty;
            if (LoadType() == LoadPathType.Local)
            {
                path = Application.persistentDataPath + "/AppConfig.xml";
            }
            else
                path = Application.streamingAssetsPath + "/AppConfig.xml";

            if (File.Exists(path))
                m_AppData = Deserialize<BaseData.AppData>(path);
        }
        if (m_AppData == null)
        {
            return null;
        }
        return m_AppData;
    }
    /// <summary>
    /// Every setter below follows this pattern: reload the config from disk, change one field,
    /// write it back. Each change therefore starts from what is saved, not from unsaved edits in
    /// memory.
    /// </summary>
    public static void SetAutoUpdate(bool update)
    {
        GetAppConfig();
        m_AppData.info.isUpdate = update;
        SaveAppConfig();
    }
    public static void SetForceBle(bool ble)
    {
        GetAppConfig();
        m_AppData.info.isBle = ble;
        SaveAppConfig();
    }
    public static void SetForceKey(bool key)
    {
        GetAppConfig();
        m_AppData.info.isKey = key;
        SaveAppConfig();
    }
    public static void SetPackageType(bool logic)
    {
        GetAppConfig();
        m_AppData.info.isLogic = logic;
        SaveAppConfig();
    }
    public static void SetVersionType(bool china)
    {
        GetAppConfig();
        m_AppData.info.isChina = china;
        SaveAppConfig();
    }
    public static void SetRuntimePlatform(string platform)
    {
        GetAppConfig();
        m_AppData.info.runtimePlatform = platform;
        SaveAppConfig();
    }
    public static void SetLanguage(string langauge)
    {
        GetAppConfig();
        m_AppData.info.langauge = langauge;
        SaveAppConfig();
    }
    public static void SetVersionUrl(string versionUrl)
    {
        GetAppConfig();
        m_AppData.info.versionUrl = versionUrl;
        SaveAppConfig();
    }
    public static void SetAssetsUrl(string assetsUrl)
    {
        GetAppConfig();
        m_AppData.info.assetsUrl = assetsUrl;
        SaveAppConfig();
    }
    public static void SetAboutUrl(string aboutUrl)
    {
        GetAppConfig();
        m_AppData.info.aboutUrl = aboutUrl;
        SaveAppConfig();
    }
    /// <summary>
    /// In Local mode the config is written to the persistent folder first. In every mode it is then
    /// also written to StreamingAssets, so Local mode keeps two copies in step.
    /// </summary>
    private static void SaveAppConfig()
    {
        string path = string.Empty;
        if (LoadType() == LoadPathType.Local)
        {
            // AB模式保存到可持续目录
            path = Application.persistentDataPath + "/AppConfig.xml";
            Serialize<BaseData.AppData>(m_AppData, path);
        }

        path = Application.streamingAssetsPath + "/AppConfig.xml";
        Serialize<BaseData.AppData>(m_AppData, path);
    }

    // 临时路径
    public const string AssetBundlesOutputPath = "AssetBundles";
    /// <summary>
    /// For example, a runtimePlatform of Android gives AssetBundles/Android beside the project's
    /// Assets folder; GetAssetBundleManifest then expects a bundle also named Android inside it.
    /// </summary>
    public static string TempPath { get { return Application.dataPath + "/../" + AssetBundlesOutputPath + "/" + GetAppConfig().info.runtimePlatform; } }
    /// <summary>
    /// Local bundle root in the persistent data folder; the downloaded bundles, their manifests and
    /// the BundleInfo list all live under it.
    /// </summary>
    private static string m_LocalPath { get { return Application.persistentDataPath + "/0"; } }
    
    public const string AssetBundlesInfo = "BundleInfo.xml";
    // 临时路径 bundle包描述文件
    public static string TempInfoPath { get { return TempPath + "/" + AssetBundlesInfo; } }
    /// <summary>
    /// The app version number is appended to this name when it is used, e.g. BundleInfo.xml12 for
    /// version 1.0.0.12. Each app version therefore keeps its own list file, and DownloadBundleInfo
    /// fetches it once per version.
    /// </summary>
    private static string m_LocalInfoPath { get { return m_LocalPath + "/" + AssetBundlesInfo; } }
    // 资源下载路径
    public static string DownloadInfoURL { get { return m_DownloadURL + "/" + AssetBundlesInfo + GetAppVersionNumber(); } }
    /// <summary>
    /// Set by SetDonwloadUrl before each LoadGameAsset pass. DownloadInfoURL and DownloadUrlAsset
    /// build their URLs from it and append the version number or a crc to file names.
    /// </summary>
    private static string m_DownloadURL = string.Empty;
    public static string StreamingURL { get { return Application.streamingAssetsPath + "/" + AssetBundlesOutputPath; } }
    public const string AppConfig = "AppConfig.xml";

    public static int GetAppVersionNumber()
    {
        if (GetAppConfig() == null)
        {
            return 0;
        }
        string[] version = GetAppConfig().info.appVersion.Split('.');
        return int.Parse(version[3]);
    }
    public static void SetAppID(int id)
    {
        GetAppConfig();
        m_AppData.info.appId = id;
        SaveAppConfig();
    }
    public static void SetAppName(string name)
    {
        GetAppConfig();
        m_AppData.info.appName = name;
        SaveAppConfig();
    }
    public static void SetAppVersion(string version)
    {
        GetAppConfig();
        m_AppData.info.appVersion = version;
        SaveAppConfig();
    }

    /// <summary>
    /// Makes sure a persistent AppConfig.xml exists, then copies the bundled one beside it as
    /// tempAppConfig.xml and compares the versions. appVersion is replaced only when the bundled
    /// fourth part is higher, e.g. a bundled 5 against a stored 3. All other stored fields are left
    /// as they were. A failed copy goes through UpdateFailed and stops the update.
    /// </summary>
    IEnumerator CheckAppConfig(bool net)
    {
        // Scratch copy of the bundled config, overwritten on each call.
        string temp = Application.persistentDataPath + "/tempAppConfig.xml";
        string current = Application.persistentDataPath + "/AppConfig.xml";
        // 将AppConfig复制到可读写目录，方便使用
        if (!File.Exists(current))
        {
            yield return CopyFile(AppConfig);
        }

        yield return CopyFile(AppConfig, "tempAppConfig.xml");
        BaseData.AppData tempData = Deserialize<BaseData.AppData>(temp);
        BaseData.AppData currentData = Deserialize<BaseData.AppData>(current);

        if (currentData.info.appVersion != tempData.info.appVersion)
        {
            int storedNumber = int.Parse(currentData.info.appVersion.Split('.')[3]);
            int bundledNumber = int.Parse(tempData.info.appVersion.Split('.')[3]);
            if (bundledNumber > storedNumber)
            {
                SetAppVersion(tempData.info.appVersion);
                // SetAppVersion has already saved the file; this call refreshes the cache from it.
                GetAppConfig();
            }
        }
    }
    public IEnumerator CopyFile(string name)
    {
        string wwwFile = "file://" + Application.streamingAssetsPath + "/" + name;    // WWW方式读取
        string ioFile = Application.persistentDataPath + "/" + name;     // IO方式读取
        if (Application.platform == RuntimePlatform.Android)
            wwwFile = Application.streamingAssetsPath + "/" + name;           // 安卓下IO方式读取

        WWW www = new WWW(wwwFile);
        yield return www;
        // An error reports code 106 through UpdateFailed and leaves the target file untouched.
        if (!string.IsNullOrEmpty(www.error))
        {
            UpdateFailed(106);
            Debug.Log(www.error);
        }
        else
        {
            File.WriteAllBytes(ioFile, www.bytes);
        }
    }
    /// <summary>
    /// Works like the one-name overload, but writes the copy under a different name in the
    /// persistent folder.
    /// </summary>
    public IEnumerator CopyFile(string from, string to)
    {
        string wwwFile = "file://" + Application.streamingAssetsPath + "/" + from;    // WWW方式读取
        string ioFile = Application.persistentDataPath + "/" + to;     // IO方式读取
        if (Application.platform == RuntimePlatform.Android)
            wwwFile = Application.streamingAssetsPath + "/" + from;           // 安卓下IO方式读取

        WWW www = new WWW(wwwFile);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            UpdateFailed(106);
            Debug.Log(www.error);
        }
        else
        {
            File.WriteAllBytes(ioFile, www.bytes);
        }
    }
    /// <summary>
    /// Calls made while an update is already flagged are ignored. The coroutine handle is kept
    /// because UpdateFailed stops it by reference.
    /// </summary>
    public void StartUpdateAllBundles()
    {
        if (m_Updating == false)
        {
            m_Updating = true;
        }
        else
            return;
        m_UpdateCoroutine = StartCoroutine(UpdateAllBundle());
    }
    Coroutine m_UpdateCoroutine;
    /// <summary>
    /// True while LoadSceneHandler works through its list of scenes.
    /// </summary>
    public bool loading = false;
    string m_Log = "None";
    public string Log
    {
        get
        {
            return m_Log;
        }
    }
    /// <summary>
    /// 1-based position of the bundle being fetched in DownloadUrlAsset, used only in the log text;
    /// it is -1 before the first bundle.
    /// </summary>
    int m_BundleCount = -1;
    /// <summary>
    /// Pause in seconds after each m_Log change.
    /// </summary>
    float m_WaitTime = 0.1f;
    /// <summary>
    /// Runs the whole resource check. Editor mode only clears the flag, and Temp mode reads the
    /// list and manifest from TempPath. Local mode syncs AppConfig, then runs LoadGameAsset once or
    /// twice depending on isLogic, isUpdate and whether this version's bundle list is already on
    /// disk. m_UpdateResult starts as Successful, and only UpdateFailed changes it.
    /// </summary>
    public IEnumerator UpdateAllBundle()
    {
        m_UpdateResult = UpdateResultType.Successful;
        m_Updating = true;
        m_Log = "Start update";
        yield return new WaitForSeconds(m_WaitTime);

        /* 资源检测流程
        1. 检查更新appConfig.xml文件    --net
        2. 更新资源                     --net
         */
        /* 加载流程
        1. 拷贝appConfig.xml至可读写目录  
        2. 检查更新appConfig.xml文件    --net
        3. 更新appresources文件         --net
        */
        if (LoadType() == LoadPathType.Editor)
        {
            m_Updating = false;
        }
        else if (LoadType() == LoadPathType.Temp)
        {
            // 编辑器模式使用本地信息文件
            m_InfoList = GetBundleInfo().itemList;
            // 编辑器模式使用TempPath路径
            yield return GetAssetBundleManifest(false);
            // The Temp branch needs BundleInfo.xml under TempPath, and the manifest, read with
            // false, also comes from TempPath.
            m_Updating = false;
        }
        else if (LoadType() == LoadPathType.Local)
        {
            // The first CheckAppConfig makes sure the persistent config exists before isLogic and
            // isUpdate are read from it.
            m_Log = "Copy AppConfig";
            yield return CheckAppConfig(false);
            // 模拟网络下载，使用WWW加载包
            // 加载流程
            if (GetAppConfig().info.isLogic)
            {
                // 逻辑包
                m_Log = "Update AppConfig";
                // With isLogic set, the network pass always runs, whether or not a bundle list is
                // already stored.
                yield return CheckAppConfig(true);
                yield return LoadGameAsset(true); // 下载资源模拟
            }
            else if (File.Exists(m_LocalInfoPath + GetAppVersionNumber()))
            {
                // A stored list for this version exists. With isUpdate, stale bundles are fetched
                // from assetsUrl. Without it, stale bundles are copied again from StreamingAssets
                // and the manifest is loaded.
                if (GetAppConfig().info.isUpdate)
                {
                    m_Log = "Check AppConfig";
                    yield return CheckAppConfig(true);
                    yield return LoadGameAsset(true); // 下载资源模拟
                }
                else
                {
                    yield return LoadGameAsset(false, true); // 本地资源加载模拟
                }
            }
            else if (GetAppConfig().info.isUpdate)
            {
                // 解压资源
                yield return LoadGameAsset(false, false); // 本地资源加载模拟
                // The first run with updates on unpacks bundles from StreamingAssets without
                // reading the manifest. The config is then checked again, and the network pass
                // checks the list for the current version number against the unpacked files and
                // reads the manifest.
                m_Log = "Check AppConfig";
                yield return CheckAppConfig(true);
                yield return LoadGameAsset(true); // 下载资源模拟
            }
            else
            {
                // With no stored list and no updates, everything comes from StreamingAssets, and
                // the manifest is then loaded from the local folder.
                yield return LoadGameAsset(false, true); // 本地资源加载模拟
            }
        }
        m_Log = "End update";
        yield return new WaitForSeconds(m_WaitTime);
        // The flag is cleared only after the final pause, so Updating stays true for the whole
        // run.
        m_Updating = false;
        m_Log = "Loading";
    }
    /// <summary>
    /// This records the failure and stops the update coroutine only; scene loads go on.
    /// </summary>
    void UpdateFailed(int id)
    {
        // The numeric id tells which step failed: 102 is the bundle list, 103 a bundle's manifest
        // file, 104 a bundle file, 105 the AssetBundleManifest, and 106 a StreamingAssets copy.
        m_Log = "Check AppConfig Error " + id;
        m_UpdateResult = UpdateResultType.Failed;
        m_Updating = false;
        StopCoroutine(m_UpdateCoroutine);
    }
    /// <summary>
    /// Form used when the reason is a message, such as a rejected bundle name.
    /// </summary>
    void UpdateFailed(string content)
    {
        m_Log = "Check AppConfig Error " + content;
        m_UpdateResult = UpdateResultType.Failed;
        m_Updating = false;
        StopCoroutine(m_UpdateCoroutine);
    }

    /// <summary>
    /// Any read or parse error is logged and default(T) is returned, which is null for the
    /// reference types read here. Callers have to allow for a null result.
    /// </summary>
    public static T Deserialize<T>(string path)
    {
        T t = default(T);
        try
        {
            using (StreamReader sr = new StreamReader(path))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                t = (T)xmlSerializer.Deserialize(sr);
            }
        }
        catch (Exception _e)
        {
            Debug.Log(_e.Message + "\n" + _e.StackTrace);
            return t;
        }
        return t;
    }
    /// <summary>
    /// Overwrites the file at path. Errors are logged and not thrown, so the caller does not learn
    /// that a save failed.
    /// </summary>
    public static void Serialize<T>(object obj, string path)
    {
        try
        {
            using (StreamWriter sr = new StreamWriter(path))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                xmlSerializer.Serialize(sr, obj);
            }
        }
        catch (Exception _e)
        {
            Debug.LogError(_e.Message);
        }
    }

    /// <summary>
    /// Runs one pass: pick the source URL, get this version's bundle list, find stale bundles by
    /// CRC, fetch them, and, with all set, load the manifest from the local folder. net chooses the
    /// configured server over StreamingAssets; the later steps are the same either way.
    /// </summary>
    IEnumerator LoadGameAsset(bool net, bool all = true)
    {
        m_Log = net ? "Download resources" : "Unzip resources";
        yield return new WaitForSeconds(m_WaitTime);
        m_Log = "Set load url";
        yield return new WaitForSeconds(m_WaitTime);
        SetDonwloadUrl(net);
        m_Log = "Load bundle info";
        yield return new WaitForSeconds(m_WaitTime);
        yield return DownloadBundleInfo();
        m_Log = "Check local resources";
        yield return new WaitForSeconds(m_WaitTime);
        // Runs synchronously over m_InfoList, so it relies on DownloadBundleInfo having set that
        // list just before.
        CheckLocalAsset();
        m_Log = "Update resources";
        yield return new WaitForSeconds(m_WaitTime);
        yield return DownloadUrlAsset();
        if (all)
        {
            m_Log = "Load config file";
            yield return new WaitForSeconds(m_WaitTime);
            yield return GetAssetBundleManifest(true);
        }
    }
    /// <summary>
    /// With net, appId 7, platform Android and version number 12 give assetsUrl/7/Android/12.
    /// Without net, files come from StreamingAssets/AssetBundles.
    /// </summary>
    void SetDonwloadUrl(bool net)
    {
        if (net)
            m_DownloadURL = string.Format("{0}/{1}/{2}/{3}", GetAppConfig().info.assetsUrl, GetAppConfig().info.appId, GetAppConfig().info.runtimePlatform, GetAppVersionNumber());
        else
            m_DownloadURL = StreamingURL;
    }
    /// <summary>
    /// Skips the download when this version's list is already on disk, so a changed list is picked
    /// up only under a new version number. The fetched file is LZMA data. It is written to a .temp
    /// file, unpacked to the final name, and the .temp file is then deleted.
    /// </summary>
    IEnumerator DownloadBundleInfo()
    {
        // 下载到可持续目录
        string inPath = DownloadInfoURL;
        string outPath = m_LocalInfoPath + GetAppVersionNumber();
        yield return null;
        if (!File.Exists(outPath))
        {
            WWW www = new WWW(inPath);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                UpdateFailed(102);
                Debug.Log(www.error);
            }
            else
            {
                byte[] data = www.bytes;
                Utils.CheckFileDirectory(outPath);//检查文件夹
                File.WriteAllBytes(outPath + ".temp", data);//写入文件
                Utils.DecompressFileLZMA(outPath + ".temp", outPath);
                File.Delete(outPath + ".temp");
                m_InfoList = GetBundleInfo().itemList;
            }
        }
        else
        {
            m_InfoList = GetBundleInfo().itemList;
        }
    }
    /// <summary>
    /// Local mode reads the per-version list under the persistent folder, and other modes read
    /// BundleInfo.xml under TempPath. If the file is missing, it logs an error and returns null.
    /// </summary>
    static BundleInfoData GetBundleInfo()
    {
        string path = string.Empty;
        if (LoadType() == LoadPathType.Local)
        {
            path = m_LocalInfoPath + GetAppVersionNumber();
        }
        else
        {
            path = TempInfoPath;
        }
        if (File.Exists(path))
        {
            return Deserialize<BundleInfoData>(path);
        }
        Debug.LogError("Not find bundleInfo.xml");
        return null;
    }
    /// <summary>
    /// An item is marked stale when its file under m_LocalPath is missing or its CRC differs, e.g.
    /// a stored crc of 100 against a computed 101. The result replaces the old list rather than
    /// adding to it, so only the latest check counts.
    /// </summary>
    void CheckLocalAsset()
    {
        List<BundleInfoItem> infoList = new List<BundleInfoItem>();
        string localPath = string.Empty;
        uint crc = 0;
        foreach (var item in m_InfoList)
        {
            localPath = m_LocalPath + "/" + item.name;
            if (File.Exists(localPath))
            {
                crc = Utils.CalcCRC(localPath);
                if (crc != item.crc)
                {

                    infoList.Add(item);
                }
            }
            else
            {
                infoList.Add(item);
            }
        }
        m_DownloadInfoList = infoList;
    }
    /// <summary>
    /// Works on a snapshot array of the stale list. For each item, the name is first checked to
    /// stay under m_LocalPath. Then the LZMA-packed manifest and the bundle are fetched with the
    /// crc appended to their URL names, e.g. crc 42 for ui.bundle gives ui.bundle.manifest42 and
    /// ui.bundle42. Both are unpacked side by side under m_LocalPath.
    /// </summary>
    IEnumerator DownloadUrlAsset()
    {
        BundleInfoItem[] list = m_DownloadInfoList.ToArray();
        m_BundleCount = -1;
        BundleInfoItem item = null;

        for (var i = 0; i < list.Length; i++)
        {
            m_BundleCount = i + 1;
            item = list[i];
            string path = item.name;
            if (!IsInLocalPath(path))
            {
                // A rejected name ends the whole update at once, before anything is written for
                // that item.
                UpdateFailed("Invalid bundle name " + path);
                yield break;
            }
            // 下载描述文件
            string inPath = m_DownloadURL + "/" + path + ".manifest" + item.crc;
            // The manifest file is stored next to its bundle under the same relative name plus
            // .manifest.
            string outPath = m_LocalPath + "/" + path + ".manifest";
            WWW www = new WWW(inPath);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                UpdateFailed(103);
                Debug.Log(www.error);
            }
            else
            {
                byte[] data = www.bytes;
                Utils.CheckFileDirectory(outPath);//检查文件夹
                File.WriteAllBytes(outPath + ".temp", data);//写入文件
                Utils.DecompressFileLZMA(outPath + ".temp", outPath);
                File.Delete(outPath + ".temp");

                // 下载
                inPath = m_DownloadURL + "/" + path + item.crc;
                outPath = m_LocalPath + "/" + path;
                www = new WWW(inPath);
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    UpdateFailed(104);
                    Debug.Log(www.error);
                }
                else
                {
                    data = www.bytes;
                    Utils.CheckFileDirectory(outPath);//检查文件夹
                    File.WriteAllBytes(outPath + ".temp", data);//写入文件
                    Utils.DecompressFileLZMA(outPath + ".temp", outPath);
                    File.Delete(outPath + ".temp");

                    // For example, with 40 bundles listed, 3 of them stale and the second one
                    // finished, the log reads All file:40 Update:2/3.
                    m_Log = string.Format("All file:{0} Update:{1}/{2}"
                        , m_InfoList.Length, m_BundleCount, m_DownloadInfoList.Count);
                    // Progress is divided by the number of bundles that need downloading, so it
                    // ends at 1 when the last stale bundle is in.
                    m_DownloadProgress = (i + 1) * 1.0f / list.Length;
                }
            }
        }
    }

    /// <summary>
    /// Resolves both the root and root/name to absolute paths and requires the second to start with
    /// the first plus a separator. Names like "../x", or a sibling folder such as "0x", therefore
    /// fail. An empty name also fails, and the comparison is case-sensitive.
    /// </summary>
    private static bool IsInLocalPath(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        string root = Path.GetFullPath(m_LocalPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(m_LocalPath + "/" + name);
        return full.StartsWith(root, StringComparison.Ordinal);
    }

    float m_DownloadProgress;
    public float DownloadProgress { get { return m_DownloadProgress; } }

    /// <summary>
    /// Set by GetAssetBundleManifest. Both loaders read it directly, so they can only run after an
    /// update pass has loaded it.
    /// </summary>
    static AssetBundleManifest m_AssetBundleManifest;
    /// <summary>
    /// local picks m_LocalPath over TempPath; either way the manifest bundle inside that folder is
    /// named after runtimePlatform. Unload(false) frees the bundle but keeps the loaded manifest
    /// object usable.
    /// </summary>
    IEnumerator GetAssetBundleManifest(bool local)
    {
        string url = string.Empty;
        if (local)
        {
            url = "file://" + m_LocalPath;
        }
        else
        {
            url = "file://" + TempPath;
        }
        string manifest = url + "/" + GetAppConfig().info.runtimePlatform;
        Debug.Log(manifest);
        WWW www = new WWW(manifest);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            UpdateFailed(105);
            Debug.Log(www.error);
        }
        else
        {
            AssetBundle bundle = www.assetBundle;
            m_AssetBundleManifest = (AssetBundleManifest)bundle.LoadAsset("AssetBundleManifest");
            bundle.Unload(false);
        }
    }

    /// <summary>
    /// In Editor mode it returns at once and the callback is never invoked.
    /// </summary>
    public void LoadObject(string path, Type type, ResLoadDelegate callback)
    {
        if (LoadType() == LoadPathType.Editor)
        {
            return;
        }
        StartCoroutine(LoadAssetBundleInternal(path, type, callback));
    }

    /// <summary>
    /// Finds the bundle by a name match, loads missing dependencies and then the bundle itself,
    /// counts the reference, and passes the named asset to the callback. A missing bundle name, a
    /// failed main bundle or an absent asset ends with a log and no callback. A failed dependency
    /// is only logged.
    /// </summary>
    IEnumerator LoadAssetBundleInternal(string path, Type type, ResLoadDelegate callback)
    {
        string url = string.Empty;
        if (LoadType() == LoadPathType.Local)
        {
            url = "file://" + m_LocalPath;
        }
        else
        {
            url = "file://" + TempPath;
        }
        // Picks the first manifest bundle whose name, without .unity3d, occurs in the path after
        // "$" becomes "_" and the path is lowercased. For example, "Prefabs/UI$Main" becomes
        // "prefabs/ui_main" and matches ui_main.unity3d. If several names occur, manifest order
        // decides.
        string assetBundleName = m_AssetBundleManifest.GetAllAssetBundles().Where(o =>
        {
            return path.Replace("$", "_").ToLower().Contains(o.Replace(".unity3d", string.Empty));
        }).FirstOrDefault();
        if (string.IsNullOrEmpty(assetBundleName))
        {
            Debug.LogError("Dont find asset: " + path + "\n");
            yield break;
        }
        // GetAllDependencies also returns indirect dependencies, so the single loop below covers
        // the whole chain.
        string[] dps = m_AssetBundleManifest.GetAllDependencies(assetBundleName);

        AssetBundleInfo lab = m_LoadedAssetBundles.Where(o =>
        {
            return o.Key == assetBundleName;
        }).FirstOrDefault().Value;

        // A placeholder entry with no bundle is registered first, under the bundle name, so a
        // name missing from the info (lab.info null) is registered too.
        if (lab == null || lab.assetBundle == null)
        {
            lab = new AssetBundleInfo(null);
            lab.info = m_InfoList.Where(o =>
            {
                return o.name == assetBundleName;
            }).FirstOrDefault();

            if (!m_LoadedAssetBundles.ContainsKey(assetBundleName))
            {
                m_LoadedAssetBundles.Add(assetBundleName, lab);
            }
            else
                m_LoadedAssetBundles[assetBundleName] = lab;
        }


        // 依赖
        string inFile = string.Empty;
        for (var i = 0; i < dps.Length; i++)
        {
            lab = m_LoadedAssetBundles.Where(o =>
            {
                return dps[i] == o.Key;
            }).FirstOrDefault().Value;

            // A dependency is fetched only when the cache holds no live bundle for it; a
            // placeholder entry counts as missing.
            if (lab == null || lab.assetBundle == null)
            {
                inFile = url + "/" + dps[i];
                Debug.Log(inFile);
                // LoadFromCacheOrDownload reuses Unity's cache when the manifest hash matches, so
                // an unchanged dependency is not read from its source again.
                WWW www = WWW.LoadFromCacheOrDownload(inFile, m_AssetBundleManifest.GetAssetBundleHash(dps[i]));
                yield return www;

                // A failed dependency is logged and skipped, and the main bundle is still loaded.
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log(www.error);
                }
                else
                {
                    // 加载bundle
                    lab = new AssetBundleInfo(www.assetBundle);
                    lab.info = m_InfoList.Where(o =>
                    {
                        return o.name == dps[i];
                    }).FirstOrDefault();

                    // 保存在缓存
                    if (!m_LoadedAssetBundles.ContainsKey(dps[i]))
                    {
                        m_LoadedAssetBundles.Add(dps[i], lab);
                    }
                    else
                        m_LoadedAssetBundles[dps[i]] = lab;
                }
            }
        }

        // Looked up again because lab was reused for the dependencies in the loop.
        lab = m_LoadedAssetBundles.Where(o =>
        {
            return assetBundleName == o.Key;
        }).FirstOrDefault().Value;

        if (lab == null || lab.assetBundle == null)
        {
            WWW www = WWW.LoadFromCacheOrDownload(url + "/" + assetBundleName, m_AssetBundleManifest.GetAssetBundleHash(assetBundleName), 0);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log(www.error);
                yield break;
            }
            else
            {
                // 加载bundle
                lab = new AssetBundleInfo(www.assetBundle);
                lab.info = m_InfoList.Where(o =>
                {
                    return o.name == assetBundleName;
                }).FirstOrDefault();

                // 保存在缓存
                if (!m_LoadedAssetBundles.ContainsKey(assetBundleName))
                {
                    m_LoadedAssetBundles.Add(assetBundleName, lab);
                }
                else
                    m_LoadedAssetBundles[assetBundleName] = lab;
            }
        }
        // Each successful coroutine load adds one reference, even when the bundle was already
        // cached.
        if (lab.assetBundle != null)
            lab.referencedCount++;

        // Every asset in the bundle is loaded and its name logged before the single named asset is
        // picked.
        var arr = lab.assetBundle.LoadAllAssets();
        Debug.Log("Arr " + arr.Length);
        foreach (var i in arr)
        {
            Debug.Log("- " + i.name);
        }

        // 解决目录重复名
        string name = Utils.GetNameByPath(path);
        UnityEngine.Object item = lab.assetBundle.LoadAsset(name);

        if (item != null)
        {
            if (callback != null)
            {
                callback(item);
            }
            else
            {
                Debug.LogError("LoadObject callback is null: " + path + "\n");
            }
        }
        else
        {

            Debug.LogError("Dont find asset: " + path + "\n");
        }
    }

    /// <summary>
    /// Synchronous counterpart. depth 0 loads dependencies and returns the named asset of the given
    /// type. depth 1 is the dependency call; it only makes sure the bundle is loaded and returns
    /// null. Unlike the coroutine, it leaves referencedCount alone.
    /// </summary>
    public UnityEngine.Object LoadObject(string path, Type type, int depth = 0)
    {
        if (LoadType() == LoadPathType.Editor)
        {
            return null;
        }
        AssetBundleInfo lab = null;
        LoadAssetBundleInternal(path, depth, ref lab);

        if (lab != null && lab.assetBundle != null)
        {
            // 解决目录重复名
            if (depth == 0)
            {
                string name = Utils.GetNameByPath(path);
                return lab.assetBundle.LoadAsset(name, type);
            }
        }
        else
        {
            Debug.Log("Bundle Don't Exist! " + path);
        }

        return null;
    }

    string LoadAssetBundleInternal(string path, int depth, ref AssetBundleInfo lab)
    {
        string assetBundleName = m_AssetBundleManifest.GetAllAssetBundles().Where(o =>
            {
                return path.Replace("$", "_").ToLower().Contains(o.Replace(".unity3d", ""));
            }).FirstOrDefault();
        if (string.IsNullOrEmpty(assetBundleName))
        {
            Debug.LogError("Dont find asset: " + path + "\n");
            return null;
        }
        string[] dps = m_AssetBundleManifest.GetAllDependencies(assetBundleName);

        lab = m_LoadedAssetBundles.Where(o =>
        {
            return o.Key == assetBundleName;
        }).FirstOrDefault().Value;

        if (lab == null || lab.assetBundle == null)
        {
            lab = new AssetBundleInfo(null);
            lab.info = m_InfoList.Where(o =>
            {
                return o.name == assetBundleName;
            }).FirstOrDefault();
            if (!m_LoadedAssetBundles.ContainsKey(assetBundleName))
            {
                m_LoadedAssetBundles.Add(assetBundleName, lab);
            }
            else
                m_LoadedAssetBundles[assetBundleName] = lab;
        }

        if (lab.info != null)
        {
            if (dps != null && dps.Length > 0)
            {
                if (depth == 0)
                {
                    for (var i = 0; i < dps.Length; i++)
                    {
                        if (!m_LoadedAssetBundles.ContainsKey(dps[i]))
                        {
                            LoadObject(dps[i], typeof(UnityEngine.Object), 1);
                        }
                    }
                }
            }
        }
        // A bundle with no list entry is not loaded here, because GetBundle builds its file path
        // from info.name.
        if (lab.assetBundle == null)
        {
            if (lab.info != null)
            {
                GetBundle(lab);
            }
        }

        return assetBundleName;
    }
    /// <summary>
    /// path is loaded as the single scene, and each entry of pathes is added after it in order;
    /// null means no extra scenes.
    /// </summary>
    public void LoadScene(string path, string[] pathes = null)
    {
        if (pathes == null)
        {
            pathes = new string[0];
        }
        StartCoroutine(LoadSceneHandler(path, pathes));
    }

    /// <summary>
    /// The first scene is counted in m_SceneTotal. With two extra scenes the total is 3, and
    /// m_SceneIndex goes 0, 1, 2 and finally 3.
    /// </summary>
    IEnumerator LoadSceneHandler(string path, string[] pathes)
    {
        m_SceneTotal = pathes.Length + 1;
        m_SceneIndex = 0;
        loading = true;

        yield return LoadSceneAsyncHandler(path, false);

        for (var i = 0; i < pathes.Length; i++)
        {
            m_SceneIndex = i + 1;
            yield return LoadSceneAsyncHandler(pathes[i], true);
        }
        m_SceneIndex = m_SceneTotal;
        loading = false;
    }
    /// <summary>
    /// Adds one scene additively. It replaces m_SceneAsync but leaves m_SceneIndex and m_SceneTotal
    /// as they were.
    /// </summary>
    public void AddScene(string path)
    {
        StartCoroutine(AddSceneHandler(path));
    }
    IEnumerator AddSceneHandler(string path)
    {
        yield return LoadSceneAsyncHandler(path, true);
    }

    /// <summary>
    /// In Editor mode, and for any path without "$", the scene is loaded by name through
    /// SceneManager with no bundle. Other paths first make sure the scene's bundle is loaded at
    /// depth 1, which skips its dependencies, then load the scene by name. If that bundle is
    /// missing, nothing loads and the caller moves on.
    /// </summary>
    IEnumerator LoadSceneAsyncHandler(string path, bool add)
    {
        if (LoadType() == LoadPathType.Editor || !path.Contains("$"))
        {
            string scene = Utils.GetNameByPath(path);
            if (add == false)
            {
                m_SceneAsync = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scene);
            }
            else
            {
                m_SceneAsync = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
            }
            yield return m_SceneAsync;
            yield break;
        }
        AssetBundleInfo lab = null;
        LoadAssetBundleInternal(path, 1, ref lab);

        if (lab != null && lab.assetBundle != null)
        {
            string scene = Utils.GetNameByPath(path);
            if (add == false)
            {
                m_SceneAsync = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scene);
            }
            else
            {
                m_SceneAsync = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
            }
            yield return m_SceneAsync;
        }
        else
        {
            Debug.Log("Bundle Don't Exist! " + path);
        }
    }

    private float m_SceneIndex;  // 加载的场景数
    private float m_SceneTotal = 1;  // 加载的场景总数
    AsyncOperation m_SceneAsync;

    /// <summary>
    /// type 0 blends finished scenes with the current one: total 3, index 1 and progress 0.5 give
    /// 1/3 + 0.5/3 = 0.5. Once index equals total, the current progress is dropped and the result
    /// is 1. type 1 counts scenes only, type 2 is the current operation alone, and any other type
    /// gives 0. Before any scene load it returns 0.
    /// </summary>
    public float GetSceneProgress(int type = 0)
    {
        float result = 0f;
        if (m_SceneAsync == null)
        {
            return 0f;
        }
        switch (type)
        {
            case 0:
                result = 1.0f / m_SceneTotal * m_SceneIndex + (m_SceneIndex == m_SceneTotal ? 0 : m_SceneAsync.progress * (1f / m_SceneTotal));
                break;
            case 1:
                result = m_SceneIndex / m_SceneTotal;
                break;
            case 2:
                result = m_SceneAsync.progress;
                break;
        }
        return result;
    }

    /// <summary>
    /// Only when no bundle is attached yet, loads lab's bundle from its file under m_LocalPath in
    /// Local mode, or under TempPath otherwise. lab.info must be set, because the path comes from
    /// its name. Exceptions are logged, a failed load is logged by name, and the return value may
    /// be null.
    /// </summary>
    AssetBundle GetBundle(AssetBundleInfo lab)
    {
        if (lab.assetBundle == null)
        {
            try
            {
                string path = string.Empty;
                if (LoadType() == LoadPathType.Local)
                {
                    path = m_LocalPath + "/" + lab.info.name;
                }
                else
                {
                    path = TempPath + "/" + lab.info.name;
                }
                lab.assetBundle = AssetBundle.LoadFromFile(path);
            }
            catch (Exception _e)
            {
                Debug.Log(_e.Message + "\n" + _e.StackTrace);
            }
            if (lab.assetBundle == null)
            {
                Debug.Log(lab.info.name + "   Load Failed\n");
            }
        }
        return lab.assetBundle;
    }

    // 释放所有没有被引用的资产和未被引用的文件的AssetBundle
    public void UnloadAllAssetBundle(bool all = false)
    {
        // With all set, each cached bundle is unloaded with false, so assets already taken from it
        // stay alive; the cache entries themselves stay in place. Otherwise bundles stay loaded,
        // and Resources.UnloadUnusedAssets frees only unreferenced assets.
        if (all)
        {
            foreach (var item in m_LoadedAssetBundles)
            {
                if (item.Value.assetBundle != null)
                {
                    item.Value.assetBundle.Unload(false);
                }
            }
        }
        else
        {
            Resources.UnloadUnusedAssets();
        }
    }
    // 释放所有已加载的AssetBundle
    private void OnApplicationQuit()
    {
        // Unload(true) also destroys every asset loaded from the bundles; the cache is then
        // cleared and set to null.
        Debug.Log("Unload All Bundles");

        if (m_LoadedAssetBundles != null)
        {
            foreach (var item in m_LoadedAssetBundles)
            {
                if (item.Value.assetBundle != null)
                {
                    item.Value.assetBundle.Unload(true);
                }
            }
        }
        m_LoadedAssetBundles.Clear();
        m_LoadedAssetBundles = null;
        GC.Collect();
    }
}
