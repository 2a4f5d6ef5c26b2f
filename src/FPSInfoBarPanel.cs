/*
 * Keeps one marker per battle unit on the UI and moves it over that unit's position on screen. The
 * unit-create event takes a marker from a pool or clones the template child. The destroy event
 * only queues the uid, and FixedUpdate hides and pools queued markers before placing the rest.
 * Each step projects the unit's center through the scene camera to screen space, then through the
 * UI camera back to world space. The marker shows only if that point is on screen and in front of
 * the camera. SetCamera must be called before any marker is placed or shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;


[System.Serializable]
public class FPSInfoBarPanel : BasePanel
{
    [SerializeField]
    public GameObject m_tempItem;
    /// <summary>
    /// Both cameras come from SetCamera; while the scene camera is null, FixedUpdate leaves every
    /// marker's visibility as it is.
    /// </summary>
    private Camera m_SceneCamera;
    private Camera m_UICamera;

    /// <summary>
    /// Active markers keyed by unit uid; holds at most one marker per uid.
    /// </summary>
    [SerializeField]
    private System.Collections.Generic.Dictionary<string, GameObject> m_ItemList = new System.Collections.Generic.Dictionary<string, GameObject>();
    /// <summary>
    /// Uids waiting for removal; it is drained and cleared in FixedUpdate.
    /// </summary>
    [SerializeField]
    private System.Collections.Generic.List<string> m_RemoveList = new System.Collections.Generic.List<string>();

    /// <summary>
    /// Hidden markers of removed units, taken from the front for reuse before any new clone is
    /// made.
    /// </summary>
    [SerializeField]
    private System.Collections.Generic.List<GameObject> m_CacheList = new System.Collections.Generic.List<GameObject>();

    public FPSInfoBarPanel(GameObject obj) : base(obj)
    {

    }

    public override void Init()
    {
        base.Init();

        EventManager.AddEventListener<string, Vector3>("Battle.Unit.Create", CreateHandler);
        EventManager.AddEventListener<string>("Battle.Unit.Destroy", DeathHandler);

        // CreateHandler clones this template and parents the clones under its parent, so this
        // lookup must happen before the first create event is handled.
        m_tempItem = MyFindChild("Item");
    }

    public void CreateHandler(string uid, Vector3 scale)
    {
        // A second create for a uid that already has a marker is ignored; the scale argument is
        // not used here.
        if (!m_ItemList.ContainsKey(uid))
        {
            GameObject item;
            GameObject red;
            GameObject green;
            GameObject sight = null;

            GameUnit unit = SingletonMonoBehaviour<MapManager>.Instance.GetUnitByUid(uid);

            if (m_CacheList.Count != 0)
            {
                item = m_CacheList[0];
                m_CacheList.RemoveAt(0);
            }
            else
            {
                item = GameObject.Instantiate(m_tempItem);
            }

            // Passing false keeps the clone's local layout under the template's parent instead of
            // its world pose.
            item.transform.SetParent(m_tempItem.transform.parent, false);
            item.name = uid;
            red = item.FindChild("Red");
            green = item.FindChild("Green");
            sight = item.FindChild("Sight");
            red.SetActive(false);
            green.SetActive(false);
            // A reused marker gets its red and green cleared and its sight reset to the new unit's
            // flag.
            sight.SetActive(unit.isShowSight);
            // Stays hidden until FixedUpdate finds the unit on screen and in front.
            item.SetActive(false);

            m_ItemList.Add(uid, item);
        }
    }

    public void SetCamera(Camera scene, Camera ui)
    {
        m_SceneCamera = scene;
        m_UICamera = ui;
    }

    public void DeathHandler(string uid)
    {
        if (m_ItemList.ContainsKey(uid))
        {
            // Only queued here; a uid queued twice is skipped on its second pass by the
            // ContainsKey check in FixedUpdate.
            m_RemoveList.Add(uid);
        }
    }

    /// <summary>
    /// 最终最新的主控角色uid
    /// </summary>
    /// <param name="uid"></param>
    public void RefreshUnitHead(string uid)
    {
        GameObject item;
        GameObject red;
        GameObject green;
        GameObject sight = null;

        foreach (var pair in m_ItemList)
        {
            item = pair.Value;
            red = item.FindChild("Red");
            green = item.FindChild("Green");
            sight = item.FindChild("Sight");

            // Only the given uid's marker is lit: red for a Monster, green for a Player, neither
            // for other types; every other marker is turned off.
            if (pair.Key == uid)
            {
                //如果是主控角色
                GameUnit unit = SingletonMonoBehaviour<MapManager>.Instance.GetUnitByUid(uid);
                red.SetActive(unit.unitType == GameEditor.UnitType.Monster);
                green.SetActive(unit.unitType == GameEditor.UnitType.Player);
            }
            else
            {
                //不是主控角色
                red.SetActive(false);
                green.SetActive(false);
            }
        }
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        // With no main player, queued removals also wait, and the queue keeps growing until a main
        // player exists.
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
                    // The marker is hidden, pooled and dropped from the map in that order, so a
                    // reused marker starts hidden.
                    m_ItemList[uid].SetActive(false);
                    m_CacheList.Add(m_ItemList[uid]);
                    m_ItemList.Remove(uid);
                }
            }

            m_RemoveList.Clear();
        }


        GameObject item = null;
        GameObject player = SingletonMonoBehaviour<MapManager>.Instance.MainPlayerUnit.gameObject;
        Vector3 pos, playerPos, viewPos;
        Vector3 worldPos = Vector3.zero;

        playerPos = player.transform.position;

        foreach (var pair in SingletonMonoBehaviour<MapManager>.Instance.GetUnitList())
        {
            if (pair.Value != null)
            {
                pos = pair.Value.GetCenter();

                if (m_ItemList.ContainsKey(pair.Key))
                {
                    item = m_ItemList[pair.Key];

                    if (m_SceneCamera != null)
                    {

                        //头像与角色的位置关系

                        viewPos = m_SceneCamera.WorldToScreenPoint(pos);

                        // 转换坐标并显示
                        worldPos = m_UICamera.ScreenToWorldPoint(viewPos);
                        // Z is set to 0 so the marker sits on the UI plane whatever depth the
                        // camera conversion returned.
                        worldPos.z = 0f;
                        item.transform.position = worldPos;

                        // Screen bounds are inclusive, so a point exactly on an edge still counts
                        // as on screen.
                        if (viewPos.x >= 0 && viewPos.x <= Screen.width && viewPos.y >= 0 && viewPos.y <= Screen.height)
                        {
                            // Compares the camera's facing with the direction from the player to
                            // the unit; a unit straight behind the player gives 180 degrees and is
                            // hidden, while one off to the side at 90 still shows.
                            if (Vector3.Angle(m_SceneCamera.transform.forward, (pos - playerPos).normalized) <= 90F)
                            {
                                item.SetActive(true);
                                continue;
                            }
                        }

                        // Reached when the unit is off screen or behind.
                        item.SetActive(false);
                    }
                }
            }
        }
    }


    public override void Dispose()
    {
        base.Dispose();

        // These must match the Init registrations exactly, or the handlers stay subscribed after
        // disposal.
        EventManager.RemoveEventListener<string, Vector3>("Battle.Unit.Create", CreateHandler);
        EventManager.RemoveEventListener<string>("Battle.Unit.Destroy", DeathHandler);
    }
}
