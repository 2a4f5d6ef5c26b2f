/*
 * Holds the string constants that the rest of the game uses as scene paths, prefab paths, folder
 * prefixes, tween keys, menu parameter names and sound names, grouped into nested classes by kind.
 * CustomFramework compares the Scene paths with the loaded scene list and the active scene name.
 * It also registers the Object prefab paths as window prefabs and as sound asset lists.
 */
using UnityEngine;

public class Global
{
    /// <summary>
    /// Scene asset paths; each $-prefixed path contains the bare scene name, which lets a
    /// Scene.name such as "$FPS" be matched with string.Contains.
    /// </summary>
    public class Scene
    {
        public const string SCENE_SYS_LOGO = "Logo.unity";
        public const string SCENE_SYS_GAMELAUNCHER = "GameLauncher.unity";
        public const string SCENE_CG = "Scenes/$CG.unity";
        public const string SCENE_MAINMENU = "Scenes/$MainMenu.unity";
        public const string SCENE_FPS = "Scenes/$FPS.unity";
        public const string SCENE_MAP1 = "Scenes/$Map1.unity";
        public const string SCENE_MAP2 = "Scenes/$Map2.unity";
    }

    public class Object
    {
        // UI
        public const string UI_LOADING = "Prefabs/UI/LoadingWindow.prefab";
        /// <summary>
        /// Window prefab paths, each paired with its window type in
        /// CustomFramework.WindowManagerInit; UI_WIN_LOADING holds the same path as UI_LOADING.
        /// </summary>
        public const string UI_WIN_CG = "Prefabs/UI/CGWindow.prefab";
        public const string UI_WIN_LOADING = "Prefabs/UI/LoadingWindow.prefab";
        public const string UI_WIN_MAINMENU = "Prefabs/UI/MainMenuWindow.prefab";
        public const string UI_WIN_FPS = "Prefabs/UI/FPSWindow.prefab";
        public const string UI_WIN_STORY = "Prefabs/UI/StoryWindow.prefab";
        public const string UI_WIN_BOX = "Prefabs/UI/BoxWindow.prefab";
        public const string UI_SIGHT = "Prefabs/UI/Sight.prefab";


        // AssetList
        public const string ASSETLIST_LEVEL = "Prefabs/AssetList/Level.prefab";
        /// <summary>
        /// Asset list prefabs; Gun and BGM are the two handed to the sound manager at init.
        /// </summary>
        public const string ASSETLIST_LEVEL2 = "Prefabs/AssetList/Level2.prefab";
        public const string ASSETLIST_BGM = "Prefabs/AssetList/BGM.prefab";
        public const string ASSETLIST_GUN = "Prefabs/AssetList/Gun.prefab";
        public const string ASSETLIST_STORY = "Prefabs/AssetList/Story.prefab";
        public const string ASSETLIST_POST = "Prefabs/AssetList/Post.prefab";


        // NPC
        public const string NPC_NPC1 = "NPC/NPC1.prefab";

        // 其它
        public const string OTHER_SHADERSLIST = "Other/ShaderLib.prefab";
        public const string OTHER_CUBE = "Other/Cube.prefab";


        // FPS/UNIT
        public const string FPS_MAP_ROOT = "Prefabs/FPS/MapRoot.prefab";
        public const string FPS_LOCAL_CAMERA = "Prefabs/FPS/LocalCamera.prefab";
        public const string FPS_PLAYER = "Prefabs/FPS/FPSPlayer.prefab";
        public const string FPS_UNIT = "Prefabs/FPS/FPSUnit.prefab";

        // PVP
        public const string PVP_PLAYER = "Prefabs/PVP/PVPPlayer.prefab";


        // 声音
        public const string SOUND_DEFAULT_EMPTY_SHELL = "Default_EmptyShell";
        /// <summary>
        /// Unlike the entries above, sound entries are bare names with no folder or extension.
        /// </summary>
        public const string SOUND_DEFAULT_SHOT = "Default_Shot";
    }

    /// <summary>
    /// Folder prefixes end in "/" so a file name can be appended directly, e.g. PATH_UI +
    /// "BoxWindow.prefab" gives the same string as UI_WIN_BOX.
    /// </summary>
    public class Path
    {

        public const string PATH_FX = "Prefabs/$Fx/";
        public const string PATH_MODEL = "Prefabs/Models/";
        public const string PATH_PVP = "Prefabs/PVP/";
        public const string PATH_SOUND = "Prefabs/$Sounds/";
        public const string PATH_UI = "Prefabs/UI/";

        /// <summary>
        /// Same value as PATH_FX.
        /// </summary>
        public const string PATH_Fx = "Prefabs/$Fx/";

        //********** 自定义数据库
        public const string PATH_DB_XML = "$DB/Xml/";
        /// <summary>
        /// Database folders sit outside Prefabs, and the template folders nest inside the Xml
        /// folder.
        /// </summary>
        public const string PATH_DB_CSV = "$DB/Csv/";

        public const string PATH_DB_XML_TEMPLATE = "$DB/Xml/Template/";
        public const string PATH_DB_XML_TEMPLATE_UNIT = "$DB/Xml/Template/Unit/";
    }

    /// <summary>
    /// Key strings are dotted names rather than asset paths.
    /// </summary>
    public class Key
    {
        // tweener起点参考BI
        public const string BI_POSITION = "BI.Position";
        public const string BI_ROTATION = "BI.Rotation";
    }

    public class Param
    {
        /// <summary>
        /// Lower-case parameter names for the main menu lists.
        /// </summary>
        public const string MAINMENU_ROUNDLIST = "mainmenu_roundlist";
        public const string MAINMENU_LANGUAGELIST = "mainmenu_languagelist";
        public const string MAINMENU_MODELIST = "mainmenu_modelist";
    }

    public class Sound
    {
        /// <summary>
        /// Music and sting names, stored without folder or extension.
        /// </summary>
        public const string SOUND_BGM_CG = "m_cutscene_intro_velnelor";
        public const string SOUND_BGM1 = "m_ingame_01_velnelor";
        public const string SOUND_BGM2 = "m_ingame_02_velnelor";
        public const string SOUND_BGM3 = "m_ingame_03_velnelor";
        public const string SOUND_BGM4 = "m_ingame_04_velnelor";
        public const string SOUND_BGM5 = "m_ingame_05_velnelor";
        public const string SOUND_BGM6 = "m_ingame_06_velnelor";
        public const string SOUND_WIN = "m_sting_win";
        public const string SOUND_LOSE = "m_sting_lose";
    }
}
