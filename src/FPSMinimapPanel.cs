/*
 * Draws a minimap marker for each battle unit, placed relative to the main player and colored by
 * the map's camp rules. Markers come from a pool or clone a hidden template, and the destroy event
 * only queues their uids. FixedUpdate first pools the queued markers, then moves each remaining
 * marker to the unit's x and z offset from the player. It then turns the player area against the
 * camera's yaw.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GameEditor;

[System.Serializable]
public class FPSMinimapPanel : BasePanel
{
    //player物体
    [SerializeField]
    private GameObject m_PlayerArea;

    //怪物的template，之后根据怪物的数量生成在mask中
    [SerializeField]
    private GameObject m_TempNode;

    //将玩家的坐标作为自己的坐标让地图动起来

    //相机
    private Camera m_SceneCamera;

    //地图列表
    private Dictionary<string, GameObject> m_ItemList = new Dictionary<string, GameObject>();

    //要移除的列表
    private List<string> m_RemoveList = new List<string>();

    /// <summary>
    /// Hidden markers of removed units, reused oldest first before a new clone is made.
    /// </summary>
    private List<GameObject> m_CacheList = new List<GameObject>();


    public FPSMinimapPanel(GameObject obj) : base(obj)
    {

    }

    public override void Init()
    {
        base.Init();

        EventManager.AddEventListener<string, Vector3>("Battle.Unit.Create", CreateHandler);
        EventManager.AddEventListener<string>("Battle.Unit.Destroy", DeathHandler);

        m_PlayerArea = MyFindChild("Mask/Area");
        m_TempNode = MyFindChild("Mask/Item");
        // Hiding the template keeps it off the map; clones are shown by FixedUpdate.
        m_TempNode.SetActive(false);
    }

    public void CreateHandler(string uid, Vector3 scale)
    {
        if (!m_ItemList.ContainsKey(uid))
        {
            GameUnit unit = SingletonMonoBehaviour<MapManager>.Instance.GetUnitByUid(uid);

            GameObject item = null;
            if (m_CacheList.Count != 0)
            {
                item = m_CacheList[0];
                m_CacheList.RemoveAt(0);
            }
            else
            {
                item = GameObject.Instantiate(m_TempNode);
            }

            item.transform.SetParent(m_TempNode.transform.parent, false);
            item.name = uid;
            item.SetActive(false);
            // The scale carried by the create event becomes the marker's local scale.
            item.transform.localScale = scale;

            GameObject player = item.FindChild("Green");
            GameObject monster = item.FindChild("Red");
            m_ItemList.Add(uid, item);

            bool showPlayer = false;
            bool showMonster = false;

            // Only Monster and Player units get a color; any other type shows neither green nor
            // red.
            if (unit.unitType == UnitType.Monster || unit.unitType == UnitType.Player)
            {
                // In Free mode every unit except the main player is red.
                if (MapManager.MapCampType == MapCampType.Free)
                {
                    if (unit.uid != SingletonMonoBehaviour<MapManager>.Instance.MainPlayerUid)
                        showMonster = true;
                }
                else if (MapManager.MapCampType == MapCampType.Team)
                {
                    // In Team mode, units in the main player's camp are green, except the main
                    // player, who shows neither. Other units are red, and so is every unit created
                    // before a main player exists.
                    if (SingletonMonoBehaviour<MapManager>.Instance.MainPlayerUnit != null &&
                        unit.campType == SingletonMonoBehaviour<MapManager>.Instance.MainPlayerUnit.campType)
                    {
                        if (unit.uid != SingletonMonoBehaviour<MapManager>.Instance.MainPlayerUid)
                            showPlayer = true;
                    }
                    else
                    {
                        showMonster = true;
                    }

                }
                else if (MapManager.MapCampType == MapCampType.All)
                {
                    // In All mode every Monster or Player is green, the main player included.
                    showPlayer = true;
                }
            }


            player.SetActive(showPlayer);
            monster.SetActive(showMonster);
        }
    }

    public void DeathHandler(string uid)
    {
        if (m_ItemList.ContainsKey(uid))
        {
            m_RemoveList.Add(uid);
        }
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        // With no main player, queued removals and marker placement both wait.
        if (SingletonMonoBehaviour<MapManager>.Instance.MainPlayerUnit == null)
        {
            return;
        }

        if (m_RemoveList.Count != 0)
        {
            foreach (string uid in m_RemoveList)
            {
                if (m_ItemList.ContainsKey(uid))
                {
                    m_ItemList[uid].SetActive(false);
                    m_CacheList.Add(m_ItemList[uid]);
                    m_ItemList.Remove(uid);
                }
            }

            m_RemoveList.Clear();
        }

        GameObject item = null;
        GameObject player = SingletonMonoBehaviour<MapManager>.Instance.MainPlayerUnit.gameObject;
        Vector3 pos;
        Vector3 playerPos = Vector3.zero;

        // Local positions of the player and the units are compared, so both are taken in their own
        // parents' space.
        playerPos = player.transform.localPosition;

        foreach (var pair in SingletonMonoBehaviour<MapManager>.Instance.GetUnitList())
        {
            if (pair.Value != null)
            {
                pos = pair.Value.transform.localPosition;

                if (m_ItemList.ContainsKey(pair.Key))
                {
                    item = m_ItemList[pair.Key];
                    // A unit at 0 hp or less is hidden but keeps its marker until its destroy
                    // event is processed.
                    item.SetActive(pair.Value.hp > 0);
                    // World x maps to map x and world z to map y: a unit at (10, 0, 5) with the
                    // player at (4, 0, 2) lands at (6, 3, 0).
                    item.transform.localPosition = new Vector3(pos.x - playerPos.x, pos.z - playerPos.z, 0);
                }
            }
        }

        if (FrameworkManager<SceneManager>.Instance.sceneCamera != null)
        {
            Vector3 euler = FrameworkManager<SceneManager>.Instance.sceneCamera.transform.eulerAngles;
            // Turning the area by minus the camera yaw keeps the camera's facing pointing up on
            // the map; a yaw of 90 gives a z rotation of -90.
            m_PlayerArea.transform.eulerAngles = new Vector3(0, 0, -euler.y);
        }
    }


    public override void Dispose()
    {
        base.Dispose();

        EventManager.RemoveEventListener<string, Vector3>("Battle.Unit.Create", CreateHandler);
        EventManager.RemoveEventListener<string>("Battle.Unit.Destroy", DeathHandler);
    }
}
