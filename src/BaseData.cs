/*
 * Holds game-wide state and helpers in static members: the current mode, map, level and result
 * flags, a player profile saved as PlayerInfo.xml under Application.persistentDataPath, and
 * settings kept in PlayerPrefs. GetPlayerConfig loads the profile once and caches it; the setters
 * change the cached object and then write it back through SetPlayerConfig. Map loading runs from
 * LoadMap through GetMapXml, which records the map name and XML, to SceneManager, which loads the
 * map scene together with the FPS scene. LoadNextMap and ReloadCurrentMap depend on CurDBMap,
 * which only the LoadMap overloads set. Text, param and gun lookups search DB lists that are
 * cached on first use.
 */
using DB;
using GameEditor;
using NetMessage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class CommonData
{
    /// <summary>
    /// 层级类型
    /// </summary>
    public enum Layer
    {
        /// <summary>
        /// 0 and 5 are the indices of Unity's built-in Default and UI layers.
        /// </summary>
        Default = 0,        //默认
        UI = 5,
        Trigger = 9,        //触发区
        Hide = 10,          //隐藏层，弹道碰撞
    }

    /// <summary>
    /// 游戏模式
    /// </summary>
    public enum ModeType
    {
        None = 0,
        Offline = 1,
        Online = 2,
    }

    /// <summary>
    /// 网络类型
    /// </summary>
    public enum NetType
    {
        Server = 0,
        Client = 1,
    }

    /// <summary>
    /// 游戏模式
    /// </summary>
    public static ModeType modeType = ModeType.Offline;

    /// <summary>
    /// 地图类型
    /// </summary>
    public static int mapType = 0;

    /// <summary>
    /// 当前地图db
    /// </summary>
    public static DBMap CurDBMap = null;

    /// <summary>
    /// 当前关卡
    /// </summary>
    public static int CurLevel = 1;

    /// <summary>
    /// 地图xml数据
    /// </summary>
    public static MapXmlData curMapXml = null;

    /// <summary>
    /// 游戏中
    /// </summary>
    public static bool isPlaying = false;

    /// <summary>
    /// 游戏结果
    /// </summary>
    public static bool isResult = false;

    /// <summary>
    /// 游戏结果胜利
    /// </summary>
    public static bool isVictory = false;

    /// <summary>
    /// 本地ip
    /// </summary>
    public static string ip = "0.0.0.0";

    /// <summary>
    /// 同步频率
    /// </summary>
    public static float syncFPS = 5.0f;

    /// <summary>
    /// 广告id
    /// </summary>
    public static int appId = 0;

    /// <summary>
    /// 网络类型
    /// </summary>
    public static NetType netType = NetType.Client;

    /// <summary>
    /// 是否编辑地图
    /// </summary>
    public static bool isEditorMap = false;

    /// <summary>
    /// 玩家数据
    /// </summary>
    static PlayerXmlData m_PlayerInfo = null;

    /// <summary>
    /// 玩家配置
    /// </summary>
    /// <returns></returns>
    public static PlayerXmlData GetPlayerConfig()
    {
        // The first call reads the file or creates it, and later calls return the same cached
        // object. Changes made to that object stay in memory until SetPlayerConfig writes them.
        if (m_PlayerInfo == null)//如果配置为空，则取配置的数据
        {
            string file = "PlayerInfo.xml";
            string path = Application.persistentDataPath + "/" + file;
            // With no saved file, a default profile is written at once, holding one levels entry
            // "1,0" (level 1, zero stars), so the file exists on the next start.
            if (!File.Exists(path))
            {
                PlayerXmlData player = new PlayerXmlData();
                player.id = "0000-000000-000";
                player.name = "Player";
                player.levels = new string[] { "1,0" };
                GameUtils.Serialize(player, path);
                m_PlayerInfo = player;
            }
            else
            {
                PlayerXmlData player = GameUtils.DeSerialize<PlayerXmlData>(path);
                m_PlayerInfo = player;
            }
        }
        return m_PlayerInfo;
    }

    /// <summary>
    /// 保存玩家配置
    /// </summary>
    public static void SetPlayerConfig()
    {
        // Writes nothing if the profile was never loaded. SetPlayerName, SetLevelStar and
        // SetPlayNumber load it through GetPlayerConfig before calling this.
        if(m_PlayerInfo != null)
        {
            string file = "PlayerInfo.xml";
            string path = Application.persistentDataPath + "/" + file;
            GameUtils.Serialize(m_PlayerInfo, path);
        }
    }

    /// <summary>
    /// 获得玩家名字
    /// </summary>
    public static string GetPlayerName()
    {
        return GetPlayerConfig().name;
    }
    /// <summary>
    /// 设置玩家名字
    /// </summary>
    public static void SetPlayerName(string name)
    {
        // Called only for its side effect, which makes sure m_PlayerInfo is set before the name is
        // changed and saved.
        GetPlayerConfig();
        m_PlayerInfo.name = name;
        SetPlayerConfig();
    }

    /// <summary>
    /// 获得关卡的星星
    /// </summary>
    public static int GetLevelStar(int id)
    {
        // Each entry has the form "levelId,stars". The first entry with a matching id wins, and a
        // level with no entry returns 0. For example, entries "1,3" and "2,1" with id 2 return 1.
        // An entry without a comma or with non-numeric parts throws.
        string[] levels = GetPlayerConfig().levels;
        for (int i = 0; i < levels.Length; i++)
        {
            string[] strs = levels[i].Split(',');
            if (int.Parse(strs[0]) == id)
            {
                return int.Parse(strs[1]);
            }
        }
        return 0;
    }

    /// <summary>
    /// 设置关卡星星
    /// </summary>
    public static void SetLevelStar(int id, int star)
    {
        // Edits a list built from the array and then replaces the whole array, so the change
        // reaches disk only through SetPlayerConfig at the end.
        List<string> list = GetPlayerConfig().levels.ToList();
        string str = string.Format("{0},{1}", id, star);

        bool found = false;
        //更新已有数据
        for (int i = 0; i < list.Count; i++)
        {
            string[] strs = list[i].Split(',');
            int levelId = int.Parse(strs[0]);
            int storedStar = int.Parse(strs[1]);
            if (levelId == id)
            {
                found = true;
                // Keeps the best result: an existing entry is replaced only by a higher star
                // count. For example, with "4,2" stored, (4,1) keeps "4,2" and (4,3) stores "4,3".
                // The profile is saved in both cases.
                if (storedStar < star)
                {
                    list[i] = str;
                }
                break;
            }
        }
        //未过关
        if (found == false)
        {
            // A level with no entry is appended whatever its star count, including 0.
            list.Add(str);
        }

        // m_PlayerInfo is non-null here because GetPlayerConfig has already run above.
        m_PlayerInfo.levels = list.ToArray();
        SetPlayerConfig();
    }

    /// <summary>
    /// 设置累计游戏局数
    /// </summary>
    public static void SetPlayNumber(int num = 1)
    {
        // Any num other than 1 resets the counter to 0 rather than adding num. For example,
        // SetPlayNumber() raises 4 to 5, and SetPlayNumber(0) sets it to 0.
        if (num == 1)
        {
            GetPlayerConfig().playNumber++;
        }
        else
        {
            GetPlayerConfig().playNumber = 0;
        }
        SetPlayerConfig();
    }

    /// <summary>
    /// 获得累计游戏局数
    /// </summary>
    /// <returns></returns>
    public static int GetPlayNumber()
    {
        return GetPlayerConfig().playNumber;
    }

    public static string FormatSceneName(string name)
    {
        // For example, "Level01" becomes "Scenes/$Level01.unity".
        return string.Format("Scenes/${0}.unity", name);
    }

    /// <summary>
    /// Holds the last name passed to GetMapXml and stays empty until a map is requested.
    /// </summary>
    static string m_MapName = string.Empty;
    public static string MapName
    {
        get { return m_MapName; }
    }
    /// <summary>
    /// 获得地图xml数据
    /// </summary>
	public static MapXmlData GetMapXml(string map)
    {
        // Records the name and sets curMapXml as side effects, so MapName and curMapXml describe
        // the last map read through this method. For example, map "m1" reads "$DB/Xml/m1.xml".
        m_MapName = map;
        //加载地图Xml结构数据
        string path = string.Format("{0}{1}.xml", "$DB/Xml/", map);
        TextAsset text = FrameworkManager<ResourceManager>.Instance.LoadResource<TextAsset>(path);
        //反序列化
        MapXmlData data = GameUtils.DeSerializeString<MapXmlData>(text.ToString());
        curMapXml = data;
        return data;
    }

    /// <summary>
    /// Caches the raw TextAsset for each template name. Each call still parses the cached text
    /// again rather than returning one shared object.
    /// </summary>
    static Dictionary<string, TextAsset> m_TemplateList = new Dictionary<string, TextAsset>();
    /// <summary>
    /// 获得单位模板
    /// </summary>
    /// <param name="template"></param>
    /// <returns></returns>
    public static UnitXmlData GetUnitTemplate(string template)
    {
        return GetUnitTemplate<UnitXmlData>("$DB/Xml/Template/Unit/", template);
    }

    static T GetUnitTemplate<T>(string directory, string template)
    {
        // The cache key is the template name alone, not this full path.
        string path = string.Format("{0}{1}.xml", directory, template);
        if (!m_TemplateList.ContainsKey(template))
        {
            TextAsset text = FrameworkManager<ResourceManager>.Instance.LoadResource<TextAsset>(path);
            // A resource that fails to load is not cached, so a later call tries again. In that
            // case this call returns default(T), which is null for a class such as UnitXmlData.
            if (text != null)
            {
                m_TemplateList.Add(template, text);
            }
        }

        if (m_TemplateList.ContainsKey(template) && m_TemplateList[template] != null)
        {
            return GameUtils.DeSerializeString<T>(m_TemplateList[template].ToString());
        }
        return default(T);
    }

    /// <summary>
    /// 重新加载地图
    /// </summary>
    public static void ReloadCurrentMap()
    {
        // isPlaying is cleared even when there is no current DB map, in which case nothing is
        // reloaded.
        isPlaying = false;
        if (CurDBMap != null)
        {
            // The three battle windows are closed before the scene load. FPSBackMainMenu and
            // LoadNextMap close the same three.
            FrameworkManager<WindowManager>.Instance.Close<BoxWindow>();
            FrameworkManager<WindowManager>.Instance.Close<FPSWindow>();
            FrameworkManager<WindowManager>.Instance.Close<StoryWindow>();
            LoadMap(CurDBMap);
        }
    }

    /// <summary>
    /// 加载地图
    /// </summary>
    public static void LoadMap(DBMap map)
    {
        Debug.Log("Map:" + map.id + "   " + map.xml);
        CurDBMap = map;
        // Takes the level from the DB row, whereas the string overload always sets CurLevel to 1.
        CurLevel = map.level;
        MapXmlData mapXml = GetMapXml(map.xml.ToString());
        // The scene is named by the map field of the map XML, not by the DB row, and
        // "Scenes/$FPS.unity" is passed along as an extra scene.
        FrameworkManager<SceneManager>.Instance.LoadScene(FormatSceneName(mapXml.map), new string[] { "Scenes/$FPS.unity" }, true);
    }

    /// <summary>
    /// 加载地图
    /// </summary>
    public static void LoadMap(string map, bool online = false)
    {
        // Only switches to Online. Passing false leaves modeType unchanged, so an earlier Online
        // setting stays.
        if (online == true)
        {
            modeType = ModeType.Online;
        }
        // The first DB map with this xml becomes CurDBMap (null if none), so LoadNextMap and
        // ReloadCurrentMap act on this map and not on one loaded before.
        CurDBMap = DBManager.GetDataList<DBMap>().Where(o => o.xml.ToString() == map).FirstOrDefault();
        CurLevel = 1;
        MapXmlData mapXml = GetMapXml(map);
        FrameworkManager<SceneManager>.Instance.LoadScene(FormatSceneName(mapXml.map), new string[] { "Scenes/$FPS.unity" }, true);
    }

    /// <summary>
    /// 回到主菜单
    /// </summary>
    public static void FPSBackMainMenu()
    {
        isPlaying = false;
        //关闭网络
        if (MapManager.NetType == GameEditor.NetType.Online)
        {
            // A server ends the game and closes both its server and its own client connection; a
            // client closes only its client side.
            if (netType == NetType.Server)
            {
                Singleton<ServerManager>.Instance.EndGame();
                SingletonMonoBehaviour<NetManager>.Instance.CloseNet(NetManager.NetType.Server);
                SingletonMonoBehaviour<NetManager>.Instance.CloseNet(NetManager.NetType.Client);
            }
            else
            {
                SingletonMonoBehaviour<NetManager>.Instance.CloseNet(NetManager.NetType.Client);
            }
        }
        FrameworkManager<WindowManager>.Instance.Close<BoxWindow>();
        FrameworkManager<WindowManager>.Instance.Close<FPSWindow>();
        FrameworkManager<WindowManager>.Instance.Close<StoryWindow>();

        // Unlike the map loads, no extra scene list is passed here.
        FrameworkManager<SceneManager>.Instance.LoadScene("Scenes/$MainMenu.unity", null, true);
    }

    /// <summary>
    /// 下一关卡
    /// </summary>
    public static void LoadNextMap()
    {
        isPlaying = false;
        List<DBMap> dbList = DBManager.GetDataList<DBMap>();
        // Only open maps (open == 1) of the current mapType are candidates, kept in DB list order.
        // An empty result makes dbList[0] throw.
        dbList = dbList.Where(o => o.type == mapType && o.open == 1).ToList();

        // The first candidate is also used when the current map is not among the filtered ones,
        // such as a closed map or one of another mapType.
        DBMap dbMap = dbList[0];

        for (int i = 0; i < dbList.Count; i++)
        {
            // CurDBMap must already be set by a previous LoadMap call; a null value throws
            // here. Example: ids 3,5,8 with current 5 load 8; with current 8 the fallback 3 stays.
            if (dbList[i].id == CurDBMap.id && i + 1 < dbList.Count)
            {
                dbMap = dbList[i + 1];
            }
        }

        FrameworkManager<WindowManager>.Instance.Close<BoxWindow>();
        FrameworkManager<WindowManager>.Instance.Close<FPSWindow>();
        FrameworkManager<WindowManager>.Instance.Close<StoryWindow>();
        Debug.Log("Next:" + dbMap.id);
        // LoadMap(DBMap) sets CurDBMap and CurLevel from the new row, so repeated calls step
        // through the list.
        LoadMap(dbMap);
    }

    public static bool IsVibrate
    {
        // Reads true when the key was never saved. Any stored value other than 1 reads as false.
        get { return PlayerPrefs.GetInt("IsVibrate", 1) == 1 ? true : false; }
        set { PlayerPrefs.SetInt("IsVibrate", value == true ? 1 : 0); }
    }

    /// <summary>
    /// 陀螺仪开关
    /// </summary>
    public static bool IsGyro
    {
        // Uses the same rule as IsVibrate: true when unsaved, and true only for a stored 1.
        get { return PlayerPrefs.GetInt("IsGyro", 1) == 1 ? true : false; }
        set { PlayerPrefs.SetInt("IsGyro", value == true ? 1 : 0); }
    }

    /// <summary>
    /// 蓝牙自动连接开关
    /// </summary>
    public static bool IsAutoConnectBle
    {
        // Uses the same rule: true when unsaved, and true only for a stored 1.
        get { return PlayerPrefs.GetInt("IsAutoConnectBle", 1) == 1 ? true : false; }
        set { PlayerPrefs.SetInt("IsAutoConnectBle", value == true ? 1 : 0); }
    }

    /// <summary>
    /// 陀螺仪偏移比例
    /// </summary>
    public static float GyroOffset
    {
        // Returns 0.2 until a value has been set.
        get { return PlayerPrefs.GetFloat("GyroOffset", 0.2f); }
        set { PlayerPrefs.SetFloat("GyroOffset", value); }
    }

    /// <summary>
    /// 选择的房间ip
    /// </summary>
    public static string RoomIP
    {
        get { return PlayerPrefs.GetString("RoomIP", "0.0.0.0"); }
        set { PlayerPrefs.SetString("RoomIP", value); }
    }

    /// <summary>
    /// 文字格式化
    /// </summary>
    public static void FormatText(GameObject go)
    {
        // The text table is loaded only while the cache is empty, so an empty DB table is
        // requested again on every call.
        if (m_TextList.Count == 0)
        {
            m_TextList = DBManager.GetDataList<DBText>();
        }
        // Passing true includes inactive children, so hidden labels are translated too.
        Text[] texts = go.GetComponentsInChildren<Text>(true);
        foreach (var text in texts)
        {
            // The label's current text, with carriage returns and newlines removed, is the lookup
            // key. Any literal backslash-n pair in the result then becomes a real line break.
            string key = Regex.Replace(text.text, @"\r|\n", string.Empty);
            string str = GetText(key).Replace("\\n", "\n");
            // The key text is overwritten, so a second call on the same object uses the translated
            // text as its key.
            text.text = str;
        }
    }
    static List<DBText> m_TextList = new List<DBText>();
    //根据key获得当前语言的文本
    public static string GetText(string key)
    {
        // Reads m_TextList without loading it, so before the first FormatText call the list is
        // empty and every key is returned unchanged.
        foreach (var subData in m_TextList)
        {
            if (subData.key == key)
            {
                string str = null;
                // BaseData.language picks the column. An unlisted language or an empty cell falls
                // back to the key itself; for example, key "start" with an empty spanish cell
                // shows "start" in Spanish.
                switch (BaseData.language)
                {
                    case BaseData.LanguageType.Chinese:
                        str = subData.chinese;
                        break;
                    case BaseData.LanguageType.English:
                        str = subData.english;
                        break;
                    case BaseData.LanguageType.Spanish:
                        str = subData.spanish;
                        break;
                    default:
                        break;
                }

                if (!string.IsNullOrEmpty(str))
                {
                    return str;
                }
                return key;
            }
        }
        return key;
    }

    /// <summary>
    /// 根据key获得param
    /// </summary>
    public static string GetParam(string key)
    {
        // Loaded on the first call. Unlike m_TextList, the test is for null, so a list that is
        // empty but not null is not requested again.
        if (m_ParamList == null)
        {
            m_ParamList = DBManager.GetDataList<DBParam>();
        }
        foreach (var subData in m_ParamList)
        {
            if (subData.key == key)
            {
                return subData.value;
            }
        }
        // Null means no row has this key, so callers must check before using the value.
        return null;
    }
    static List<DBParam> m_ParamList;

    /// <summary>
    /// 根据id获得武器DB
    /// </summary>
    public static DBGun GetGun(int id)
    {
        // Loaded on first use like m_ParamList. The method returns the first gun with a matching
        // id, or null if none matches.
        if (m_DBGunList == null)
        {
            m_DBGunList = DBManager.GetDataList<DBGun>();
        }
        DBGun gun = null;
        foreach (var subData in m_DBGunList)
        {
            if (subData.id == id)
            {
                gun = subData;
                break;
            }
        }
        return gun;
    }
    static List<DBGun> m_DBGunList;

    /// <summary>
    /// 获得玩家信息
    /// </summary>
    /// <returns></returns>
    public static NetMessage.Common.Types.UserData GetUserData()
    {
        // A new message is built on every call from the ip field and the saved player name.
        NetMessage.Common.Types.UserData data = new NetMessage.Common.Types.UserData()
        {
            Ip = ip,
            Name = CommonData.GetPlayerName(),
        };
        return data;
    }

    NetMessage.Common.Types.UserData m_UserData;
}

/// <summary>
/// 游戏事件
/// </summary>
public class GameEvent
{
    /// <summary>
    /// 场景事件
    /// </summary>
    public class SceneEvent
    {
        /// <summary>
        /// Values carry a dotted prefix per group (Scene., Battle., MainMenu.), and every value in
        /// this class is distinct.
        /// </summary>
        public const string CHANGE_BEFOR = "Scene.Befor";
        public const string CHANGE_AFTER = "Scene.After";
    }

    /// <summary>
    /// 战斗事件
    /// </summary>
    public class BattleEvent
    {
        //单位
        public const string UNIT_CREATE = "Battle.Unit.Create";
        public const string UNIT_DESTROY = "Battle.Unit.Destroy";

        public const string PLAYER_HEAD = "Battle.Player.Head";

        public const string PLAYER_ATTACK = "Battle.Player.Attack";
        public const string OTHER_ATTACK_BULLET = "Battle.Other.Attack.Bullet";

        //子弹
        public const string BULLET_TRIGGER = "Battle.Bullet.Trigger";
        public const string BULLET_FX_TRIGGER = "Battle.Bullet.Fx.Trigger";

        //玩家视野敌人
        public const string PLAYER_SIGHT_TARGET = "Battle.Player.Sight.Target";

        public const string PLAYER_CHANGE_GUN = "Battle.Player.Change.Gun";

        //游戏结束
        public const string GAMEOVER = "Battle.GameOver";

        //地图自动生成
        public const string MAP_AUTO = "Battle.Map.Auto";

        /// <summary>
        /// 地图初始化加载rpc
        /// </summary>
        public const string MAP_INIT = "Battle.Map.Init";
    }
    /// <summary>
    /// 主菜单
    /// </summary>
    public class MainMenuEvent
    {
        /// <summary>
        /// 切换玩法
        /// </summary>
        public const string MODE = "MainMenu.Mode";

        /// <summary>
        /// 切换队伍
        /// </summary>
        public const string TEAM = "MainMenu.Team";

        /// <summary>
        /// 返回
        /// </summary>
        public const string BACK = "MainMenu.Back";

        /// <summary>
        /// 重命名
        /// </summary>
        public const string RENAME = "MainMenu.Rename";
    }
}

/// <summary>
/// Serialized with "data" as the root element. id, name and score become attributes, each levels
/// entry becomes its own level element, and playNumber and isKey become child elements.
/// </summary>
[XmlRoot("data")]
public class PlayerXmlData
{
    [XmlAttribute("id")]
    public string id;//id

    [XmlAttribute("name")]
    public string name;//名称

    [XmlAttribute("score")]
    public string score;//积分

    /// <summary>
    /// Each entry has the form "levelId,stars", as read by GetLevelStar and written by
    /// SetLevelStar.
    /// </summary>
    [XmlElement("level")]
    public string[] levels;//过关信息 关卡id,星星

    /// <summary>
    /// Raised or reset by SetPlayNumber and read by GetPlayNumber.
    /// </summary>
    [XmlElement("playNumber")]
    public int playNumber;    //累计游戏次数

    [XmlElement("isKey")]
    public bool isKey;   //吃钥匙了
}
