/*
 * Runs one battle map as a scene singleton: Init reads the current map's XML settings and either
 * builds the map at once or waits for the "Battle.Map.Init" event. InitMap then creates the
 * player, registers every map item with its template, and starts timer-driven spawning by auto,
 * range and event triggers. Created units are kept in a uid-keyed table that the lookup, attach
 * and detach helpers, the death handler and the teardown all share. Each monster or item death is
 * counted against the map's end conditions, which can end the battle. Reset clears one run so that
 * the map can be built again, and Dispose tears everything down and removes the event listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using GameEditor;

/// <summary>
/// Scene singleton for the map; the base class calls Init and Dispose, which register and remove
/// the three battle event listeners.
/// </summary>
public class MapManager : SingletonMonoBehaviour<MapManager>
{
	private FPSPlayerController m_FPSPlayerController = null;
	private PVPPlayerController m_PVPPlayerController = null;
	/// <summary>
	/// Set by InitMap from the player map item when offline, or by CreatePVPUnit for the local
	/// player when online.
	/// </summary>
	private GameUnit m_MainPlayerUnit = null;
	private MapXmlData m_MapXmlData = null;
	/// <summary>
	/// These four values are static, so they outlive the instance; Init copies them from the map
	/// XML and Dispose puts back the defaults false, VR, Offline and None.
	/// </summary>
	private static bool m_IsMove = false;
	private static ModeType m_ModeType = ModeType.VR;
	private static NetType m_NetType = NetType.Offline;
	private static MapCampType m_MapCampType = MapCampType.None;
	/// <summary>
	/// Counts monster deaths only, not item deaths, for the KillCount end condition; Reset returns
	/// it to zero.
	/// </summary>
	private int m_KillCount = 0;
	// 敌人是否根据事件激活true根据限定数量，false一开始全部激活
	private bool m_IsAuto = true;
	
	// 单位列表
	private Dictionary<string, GameUnit> m_UnitList = new Dictionary<string, GameUnit>();
	// 地城数据
	public Dictionary<int, MapXmlItem> m_MapItemList = new Dictionary<int, MapXmlItem>();
	// 数据模版list
	public Dictionary<string, UnitXmlData> m_UnitDataList = new Dictionary<string, UnitXmlData>();
	// 地城id
	private Dictionary<int, int> m_UnitIdList = new Dictionary<int, int>();
	// unit数量
	private int m_UnitCount = 1;
	// kill id进行的判断
	private List<int> m_KillIdList = new List<int>();
	// 杀死的某个id怪数量进行的判断
	private Dictionary<int, int> m_KillIdAndCountList = new Dictionary<int, int>();

	/// <summary>
	/// Offline maps use the FPS controller made in InitMap, while online maps use the PVP
	/// controller that CreatePVPUnit stores for the local player.
	/// </summary>
	public BasePlayerController PlayerController => (NetType == NetType.Offline) ? m_FPSPlayerController : (BasePlayerController) m_PVPPlayerController;
	public GameUnit MainPlayerUnit => m_MainPlayerUnit;
	/// <summary>
	/// Null until a main player unit has been created.
	/// </summary>
	public string MainPlayerUid => (m_MainPlayerUnit != null) ? m_MainPlayerUnit.uid : null;
	public MapXmlData MapXmlData => m_MapXmlData;
	public static bool IsMove { get { return m_IsMove; } }
	public static ModeType ModeType => m_ModeType;
	public static NetType NetType => m_NetType;
	public static MapCampType MapCampType => m_MapCampType;
	/// <summary>
	/// Dead monsters and items stay in this table with a null value, so readers must skip null
	/// entries.
	/// </summary>
	public Dictionary<string, GameUnit> UnitList => m_UnitList;

	/// <summary>
	/// Listeners are added before any map data is read, so a "Battle.Map.Init" event sent after
	/// Init can still build a map that does not auto-start.
	/// </summary>
	public override void Init()
	{
		// 用于场景卸载时注销本类
		EventManager.AddEventListener("Scene.Befor", CloseHandler);
		EventManager.AddEventListener<string>("Battle.Unit.Destroy", OnDeathHandler);
		EventManager.AddEventListener("Battle.Map.Init", MapInitHandler);

		// 连接
		if (SDKManager.isAutoConnect && !SDKManager.isConnected)
		{
			// 连接蓝牙赋值sdk名
			SDKManager.Instance.SendNativeMessage("BleAutoSelect", "zegan");
		}

		// With no map name set, only the listeners are registered and no battle state is prepared.
		if (CommonData.MapName != string.Empty)
		{
			// 战斗UI
			FrameworkManager<WindowManager>.Instance.Open<StoryWindow>();
			FrameworkManager<WindowManager>.Instance.Open<BoxWindow>();
			
			// 地城xml数据
			m_MapXmlData = CommonData.GetMapXml(CommonData.MapName);
			// When the map is not auto, InitMap is skipped here and runs only when MapInitHandler
			// receives "Battle.Map.Init".
			m_IsAuto = m_MapXmlData.isAuto;
			m_IsMove = m_MapXmlData.isMove;
			m_ModeType = m_MapXmlData.modeType;
			m_NetType = m_MapXmlData.netType;

			m_MapCampType = m_MapXmlData.mapCampType;
			
			// 音乐播放
			FrameworkManager<SoundManager>.Instance.Clear();
			if (!string.IsNullOrEmpty(m_MapXmlData.BGM))
			{
				FrameworkManager<SoundManager>.Instance.PlayBGM(m_MapXmlData.BGM);
			}
			
			// unit init 
			if (m_IsAuto)
			{
				EventManager.TriggerEvent("Battle.Map.Auto");
				InitMap();
			}
			// In AR mode the scene camera clears only depth, and a separate local camera prefab is
			// placed under this object.
			if (m_MapXmlData.modeType == ModeType.VR)
			{
			}
			else if (m_MapXmlData.modeType == ModeType.AR)
			{
				// modeType as ar
				FrameworkManager<SceneManager>.Instance.sceneCamera.clearFlags = CameraClearFlags.Depth;

				// ar camera
				var arGo = FrameworkManager<ResourceManager>.Instance.Instantiate("Prefabs/FPS/LocalCamera.prefab");
				arGo.transform.SetParent(gameObject.transform, false);
			}
		}
	}

	/// <summary>
	/// Prepares for another build of the map; m_IsAuto goes back to false so the next
	/// "Battle.Map.Init" event runs InitMap again, while the map item and template tables and the
	/// uid counters are kept.
	/// </summary>
	public void Reset()
	{
		TimeManager.Clear();

		// 战斗UI重置清空
		BaseWindow<FPSWindow>.Instance.Reset();

		// 摄像机重置
		FrameworkManager<SceneManager>.Instance.sceneCamera.transform.parent = null;

		// 主角摄像机设置
		if (m_FPSPlayerController != null)
		{
			m_FPSPlayerController.Dispose();
		}
		m_FPSPlayerController = null;
		m_PVPPlayerController = null;
		m_MainPlayerUnit = null;

		m_IsAuto = false;

		// 单位列表重置
		foreach (var item in m_UnitList)
		{
			if (item.Value != null)
			{
				item.Value.Dispose();
				if (item.Value.gameObject != null)
				{
					UnityEngine.Object.Destroy(item.Value.gameObject);
				}
			}
		}
		
		m_UnitList.Clear();
		m_UnitCount = 0;

		// The next map counts its kills from zero.
		m_KillCount = 0;
		m_KillIdList.Clear();
		m_KillIdAndCountList.Clear();
	}

	/// <summary>
	/// Reloads the map XML, creates the offline FPS player, registers every item, spawns
	/// auto-triggered units, and then starts a timer check for range triggers.
	/// </summary>
	public void InitMap()
	{
		CommonData.isPlaying = true;
		CommonData.isResult = false;

		m_MapXmlData = CommonData.GetMapXml(CommonData.MapName);

		// player init
		GameObject goPlayer = null;
		if (m_NetType == NetType.Offline)
		{
			// Online maps skip this, because their players come from CreatePVPUnit.
			goPlayer = FrameworkManager<ResourceManager>.Instance.Instantiate("Prefabs/FPS/FPSPlayer.prefab");
			goPlayer.transform.SetParent(FrameworkManager<SceneManager>.Instance.mainPlayerRoot.transform, false);
			m_FPSPlayerController = goPlayer.AddComponent<FPSPlayerController>();
		}

		// 敌人FPS
		var monsters = m_MapXmlData.items;
		if (monsters != null && monsters.Length > 0)
		{
			UnitXmlData data;
			// 标记是否主角
			GameUnit player;
			for (int i = 0; i < monsters.Length; i++)
			{
				var item = monsters[i];
				data = null;
				// The first item with a given id and the first template with a given templateId
				// win; later duplicates are not added.
				if (item.templateId != null && item.templateId != string.Empty)
				{
					data = CommonData.GetUnitTemplate(item.templateId);

					if (!m_MapItemList.ContainsKey(item.id))
					{
						m_MapItemList.Add(item.id, item);
					}
					if (!m_UnitDataList.ContainsKey(item.templateId))
					{
						m_UnitDataList.Add(item.templateId, data);
					}
				}
				else
				{
					Debug.LogError("Template id is null");
				}

				if (data != null)
				{
					// This player branch uses m_FPSPlayerController, which exists only when the
					// map is offline.
					if (data.unitType == UnitType.Player)
					{
						if (item.refresh.refreshType != UnitRefreshType.NotTrigger)
						{
							goPlayer = m_FPSPlayerController.gameObject;

							string modelName = data.model;
							if (!string.IsNullOrEmpty(modelName))
							{
								var model = LoadGameObject(modelName, "Prefabs/Models/");
								model.transform.SetParent(goPlayer.transform, false);
								model.SetActive(true);
							}

							SetTransform(goPlayer, item.transform, data.moveType, data.height, data.scale, 0f, false, item.refresh.isLocalLocation);

							ComAIUnit comAIPlayer = new ComAIFPSPlayer();
							player = goPlayer.GetComponent<GameUnit>();
							if (player == null)
							{
								player = goPlayer.AddComponent<GameUnit>();
							}

							ComNetUnit comNetUnit = null;
							if (m_NetType == NetType.Online)
							{
								comNetUnit = new ComNetUnit();
							}
							
							player.uid = GetUid(item.id);
							m_UnitList.Add(player.uid, player);
							// The player unit always starts at level 1, while monsters use
							// CommonData.CurLevel.
							player.Init(player.uid, item, data, comAIPlayer, comNetUnit, 1);
							goPlayer.SetActive(true);
							m_MainPlayerUnit = player;

							m_FPSPlayerController.Init();
							m_FPSPlayerController.SetCamera();
						}
					}
					else
					{
						// 只激活某一种类型,是默认的就激活和刷新出来，还是根据事件激活
						if (item.refresh.refreshType == UnitRefreshType.AutoTrigger)
						{
							item.refresh.isStart = true;
							AutoCreateUnit(item);
						}
						else
						{
							item.refresh.isStart = false;
						}
					}
				}
				else
				{
					Debug.LogError("Xml " + CommonData.MapName + " dont find " + item.templateId);
				}
			}
		}
		
		// Each time this callback runs it scans the items that have not started and starts
		// range-triggered ones near the player.
		TimeManager.Add(1, -1, () => {
			if (m_MapItemList != null)
			{
				foreach (var item in m_MapItemList)
				{
					if (!item.Value.refresh.isStart)
					{
						if (item.Value.refresh.refreshType == UnitRefreshType.RangeTrigger)
						{
							// 范围激活
							var pos = GameUtils.GetVector3FromString(item.Value.transform.position);
							// Both positions are flattened to y = 0, so only horizontal distance
							// counts; for example, an item at (3,5,4) and a player at (0,1,0) are
							// 5 apart and trigger when triggerRange is 5 or more.
							pos.y = 0;

							Vector3 playerPos = Vector3.zero;
							if (m_NetType == NetType.Online)
							{
								if (SingletonMonoBehaviour<PVPManager>.Instance.mainPlayer != null)
								{
									playerPos = SingletonMonoBehaviour<PVPManager>.Instance.mainPlayer.transform.position;
									playerPos.y = 0;
								}
							}
							else
							{
								// Offline, this reads m_MainPlayerUnit, so the map needs a player
								// item that set it.
								playerPos = m_MainPlayerUnit.transform.position;
								playerPos.y = 0;
							}
							
							float distance = Vector3.Distance(pos, playerPos);
							if (distance <= item.Value.refresh.triggerRange)
							{
								item.Value.refresh.isStart = true;
								AutoCreateUnit(item.Value);
							}
						}
					}
				}
			}
		});
		
		// 是否开启枪械系统
		BaseWindow<FPSWindow>.Instance.controlPanel.SetGuns(m_MapXmlData.guns);
	}

	/// <summary>
	/// Starts only event-triggered items with this map id that have not started yet; the isStart
	/// flag stops a second event from spawning the same item again.
	/// </summary>
	public void EventCreateUnit(int id)
	{
		// 根据事件随机抽取相等的地区的id为true
		foreach (var item in m_MapItemList)
		{
			if (!item.Value.refresh.isStart && item.Value.refresh.refreshType == UnitRefreshType.EventTrigger && item.Value.id == id)
			{
				item.Value.refresh.isStart = true;
				AutoCreateUnit(item.Value);
			}
		}
	}

	/// <summary>
	/// Each refresh firing queues createNumber spawns one second apart; for example, a createNumber
	/// of 3 creates units at 0, 1 and 2 seconds after that firing.
	/// </summary>
	private void AutoCreateUnit(MapXmlItem item)
	{
		// 根据间隔时间，在函数内制造出此时的单位数量，然后每个在一定Delay之后创作出来
		TimeManager.Add(item.refresh.refreshDelay, item.refresh.refreshInterval, item.refresh.refreshCount, () => {
			float delay = 0f;
			for (int i = 0; i < item.refresh.createNumber; i++)
			{
				TimeManager.Add(delay, () => {
					CreateMonsterUnit(item.id);
				});
				delay += 1f;
			}
		});
	}

	/// <summary>
	/// Keeps a counter per map item id, so the first unit made from item 7 gets "7_1" and the next
	/// one "7_2"; Dispose clears the counters.
	/// </summary>
	private string GetUid(int id)
	{
		if (m_UnitIdList.ContainsKey(id))
		{
			m_UnitIdList[id] = m_UnitIdList[id] + 1;
		}
		else
		{
			m_UnitIdList.Add(id, 1);
		}
		
		return string.Format("{0}_{1}", id, m_UnitIdList[id]);
	}

	// 创建怪物
	public void CreateMonsterUnit(int id)
	{
		// Ids that are not in the item table are ignored, so nothing is created for them.
		if (m_MapItemList != null && m_MapItemList.ContainsKey(id))
		{
			m_UnitCount++;

			var item = m_MapItemList[id];
			// The item's template must already be registered by InitMap, or the dictionary lookup
			// throws.
			var data = m_UnitDataList[item.templateId];

			// model
			string modelName = null;
			if (string.IsNullOrEmpty(data.model))
			{
				Debug.LogError("Item model is null!");
				return;
			}
			else
			{
				modelName = data.model;
			}

			// create unit && 随机偏移量
			GameObject goMonster = null;
			GameObject monsterModel = null;
			
			// A blank root holds the unit components, and the model is placed under it as a child.
			goMonster = new GameObject();
			goMonster.transform.SetParent(gameObject.transform, false);
			AddUnitRoot(goMonster);

			monsterModel = LoadGameObject(modelName, "Prefabs/Models/");
			monsterModel.transform.SetParent(goMonster.transform, false);
			monsterModel.SetActive(true);
			AddUnitRoot(goMonster);

			// Height is passed as 0 here, and createRange spreads copies of the same item around
			// its XML position.
			SetTransform(goMonster, item.transform, data.moveType, 0f, data.scale, item.refresh.createRange, item.refresh.isRandomRotation, item.refresh.isLocalLocation);

			ComAIUnit comAIMonster = null;
			if (data.unitType == UnitType.Monster)
			{
				// Only Monster and Item templates get an AI component; any other unit type is left
				// with a null AI.
				comAIMonster = new ComAIMonster();
			}
			else if (data.unitType == UnitType.Item)
			{
				comAIMonster = new ComAIItem();
			}

			ComNetUnit comNetUnit = null;
			if (m_NetType == NetType.Online)
			{
				comNetUnit = new ComNetUnit();
			}

			// 是否有怪物unit
			var unit = goMonster.GetComponent<GameUnit>();
			if (unit == null)
			{
				unit = goMonster.AddComponent<GameUnit>();
			}

			unit.uid = GetUid(item.id);
			m_UnitList.Add(unit.uid, unit);
			unit.Init(unit.uid, item, data, comAIMonster, comNetUnit, CommonData.CurLevel);

			goMonster.name = string.Format("{0}_{1}", item.id, data.name);
			goMonster.SetActive(true);

			// Listeners receive the new uid and the root's local scale after SetTransform has
			// applied it.
			EventManager.TriggerEvent("Battle.Unit.Create", unit.uid, goMonster.transform.localScale);
		}
	}

	/// <summary>
	/// Online only: the spawn point comes from the team and member numbers, and a map player item
	/// with a matching custom tag replaces both the spawn item and the template.
	/// </summary>
	public PVPPlayerController CreatePVPUnit(NetMessage.PVP.Types.PlayerData player, bool self)
	{
		var data = CommonData.GetUnitTemplate(player.TemplateId.ToString());

		MapXmlItem item = null;
		// 获取出生点
		var spawnTag = string.Format("{0}{1}", player.TeamId, player.MemberId + 1);
		foreach (var map in m_MapItemList.Values)
		{
			var unitData = m_UnitDataList[map.templateId];
			if (unitData.unitType == UnitType.Point && map.id.ToString() == spawnTag)
			{
				item = map;
				break;
			}
		}
		// When this search matches, it overrides the Point match, so a map player definition takes
		// precedence over the network template; one of the two searches must find an item, or the
		// position read below fails.
		foreach (var map in m_MapItemList.Values)
		{
			if (map.refresh.refreshType == UnitRefreshType.NotTrigger && map.refresh.customTag == spawnTag)
			{
				var unitData = m_UnitDataList[map.templateId];
				if (unitData.unitType == UnitType.Player)
				{
					item = map;
					data = unitData;
					break;
				}
			}
		}

		// model
		string modelName = null;
		if (string.IsNullOrEmpty(data.model))
		{
			Debug.LogError("Item model is null!");
			return null;
		}
		else
		{
			modelName = data.model;
		}

		GameObject goPlayer = null;
		GameObject playerModel = null;

		goPlayer = FrameworkManager<ResourceManager>.Instance.Instantiate("Prefabs/PVP/PVPPlayer.prefab");
		AddUnitRoot(goPlayer);

		playerModel = LoadGameObject(modelName, "Prefabs/Models/");
		playerModel.transform.SetParent(goPlayer.transform, false);
		playerModel.SetActive(true);

		var pos = GameUtils.GetVector3FromString(item.transform.position);
		goPlayer.transform.position = pos;
		goPlayer.transform.eulerAngles = Vector3.zero;
		
		goPlayer.name = player.UserData.Name;

		ComAIUnit comAIPlayer = new ComAIPVPPlayer();
		ComNetUnit comNetUnit = new ComNetUnit();

		var unit = goPlayer.GetComponent<GameUnit>();
		if (unit == null)
		{
			unit = goPlayer.AddComponent<GameUnit>();
		}
		// The id is set here by hand because Init receives a null map item for PVP players.
		unit.id = item.id;
		unit.uid = GetUid(item.id);
		m_UnitList.Add(unit.uid, unit);
		unit.Init(unit.uid, null, data, comAIPlayer, comNetUnit, 1);
		var controller = goPlayer.AddComponent<PVPPlayerController>();
		controller.Init(self, player);
		
		// 主玩家
		if (self)
		{
			m_MainPlayerUnit = unit;
			m_PVPPlayerController = controller;

			controller.SetCamera(true);
			
			// Only the local player sets the gun panel, so each client configures only its own
			// weapons.
			BaseWindow<FPSWindow>.Instance.controlPanel.SetGuns(m_MapXmlData.guns);
		}
		
		m_UnitCount++;

		return controller;
	}

	// 创建特效
	public GameObject CreateFx(string name, Transform parent, Vector3 pos)
	{
		GameObject effectItem = null;
		effectItem = LoadGameObject(name, "Prefabs/$Fx/");
		effectItem.name = name;
		// An effect taken back from the cache is inactive.
		effectItem.SetActive(true);
		if (parent == null)
		{
			AddFxRoot(effectItem);
		}
		else
		{
			effectItem.transform.SetParent(parent, false);
		}
		effectItem.transform.position = pos;

		return effectItem;
	}

	public Dictionary<string, GameUnit> GetUnitList()
	{
		return m_UnitList;
	}

	/// <summary>
	/// Reuses a cached child of the cache root with the same name before loading; a cached object
	/// is returned still under the cache root, so callers must re-parent it.
	/// </summary>
	public GameObject LoadGameObject(string name, string path)
	{
		var go = FrameworkManager<SceneManager>.Instance.cacheRoot.transform.Find(name);
		if (go != null)
		{
			return go.gameObject;
		}
		else
		{
			var goRes = FrameworkManager<ResourceManager>.Instance.LoadResource<GameObject>(path + name + ".prefab");
			if (goRes != null)
			{
				var loadGo = UnityEngine.Object.Instantiate(goRes);
				loadGo.name = name;
				return loadGo;
			}

			// When no prefab exists at path + name + ".prefab", a cube named after the request is
			// returned, so callers always get an object.
			goRes = GameObject.CreatePrimitive(PrimitiveType.Cube);
			goRes.name = name;
			return goRes;
		}
	}

	/// <summary>
	/// Returns an object to the cache with its transform reset, so LoadGameObject can find it again
	/// by name and reuse it.
	/// </summary>
	public void UnloadGameObject(GameObject go)
	{
		if (go != null)
		{
			GameUtils.FxClearTrail(go);
			go.SetActive(false);
			
			go.transform.SetParent(FrameworkManager<SceneManager>.Instance.cacheRoot.transform);
			go.transform.localPosition = Vector3.zero;
			go.transform.localEulerAngles = Vector3.zero;
			go.transform.localScale = Vector3.one;
		}
	}

	public void AddUnitRoot(GameObject go)
	{
		go.transform.SetParent(FrameworkManager<SceneManager>.Instance.monsterRoot.transform, false);
	}

	public void AddFxRoot(GameObject go)
	{
		go.transform.SetParent(FrameworkManager<SceneManager>.Instance.effectRoot.transform, false);
	}
	
	/// <summary>
	/// Offsets the XML position by a random vector in a cube of half-size range on each axis; a
	/// range of 0 gives no offset.
	/// </summary>
	private void SetTransform(GameObject go, MapXmlUnitTransform tran, UnitMoveType moveType, float height, float scale, float range, bool isRandomRotation, bool isLocalLocation)
	{
		Vector3 randomVector = new Vector3(UnityEngine.Random.Range(-range, range), UnityEngine.Random.Range(-range, range), UnityEngine.Random.Range(-range, range));
		
		if (moveType == UnitMoveType.Surface)
		{
			randomVector.y = 0f;
			go.transform.position = GameUtils.GetVector3FromString(tran.position) + randomVector;

			// Surface units lose the vertical offset and are then snapped onto the ground.
			go.transform.position = GameUtils.GetSurfacePosition(go, 0, isLocalLocation);
		}
		else
		{
			go.transform.position = GameUtils.GetVector3FromString(tran.position) + randomVector;
		}

		go.transform.eulerAngles = GameUtils.GetVector3FromString(tran.rotation);
		if (isRandomRotation)
		{
			var eu = go.transform.eulerAngles;
			// The integer form of Random.Range excludes its upper bound, so the random yaw runs
			// from 0 to 359 degrees.
			eu.y = UnityEngine.Random.Range(0, 360);
			go.transform.eulerAngles = eu;
		}
		// A template scale of 1 means the map's own scale string is used; any other value, such as
		// 2, sets a uniform scale of (2,2,2).
		if (scale == 1)
		{
			go.transform.localScale = GameUtils.GetVector3FromString(tran.scale);
		}
		else
		{
			go.transform.localScale = Vector3.one * scale;
		}
	}
	
	public void SetCameraField(int value)
	{
		Camera cam = FrameworkManager<SceneManager>.Instance.sceneCamera;
		cam.fieldOfView = value;
	}

	/* unit function */
	public GameUnit GetUnitByUid(string uid)
	{
		if (uid != null && m_UnitList != null && m_UnitList.ContainsKey(uid))
		{
			return m_UnitList[uid];
		}
		return null;
	}

	public GameUnit GetUnitById(int id)
	{
		var uid = GetUnitUidById(id);
		return GetUnitByUid(uid);
	}

	/// <summary>
	/// Linear scan that skips dead entries; if several live units share the id, the first one the
	/// enumeration reaches is returned.
	/// </summary>
	public string GetUnitUidById(int id)
	{
		if (m_UnitList != null)
		{
			foreach (var item in m_UnitList)
			{
				if (item.Value != null)
				{
					if (item.Value.id == id)
					{
						return item.Value.uid;
					}
				}
			}
		}
		return null;
	}

	public void UnitSelfFaceTo(string uid, string id)
	{
		var unit = GetUnitByUid(uid);
		// The target id is a string that int.Parse must accept, or it throws a FormatException.
		var target = GetUnitById(int.Parse(id));
		if (unit != null && target != null)
		{
			GameUtils.UniformLookAtFromY(unit.gameObject, target.gameObject, -1, true);
		}
	}

	public void UnitSelfAddTo(string uid, string id)
	{
		var unit = GetUnitByUid(uid);
		var mount = GetUnitById(int.Parse(id));
		if (unit != null && mount != null)
		{
			// World pose is kept while the unit becomes a child of the mount, and both units then
			// record the link.
			unit.transform.SetParent(mount.transform, true);
			unit.UnitSelfAddTo(mount.uid);
			mount.UnitOtherAddTo(unit.uid);
		}
	}

	public void UnitSelfRemoveFrom(string uid, int id)
	{
		var unit = GetUnitByUid(uid);
		var mount = GetUnitById(id);

		if (unit != null && mount != null)
		{
			// The unit leaves its mount for the mount's own parent, keeping its world pose.
			unit.transform.SetParent(mount.transform.parent, true);
			unit.UnitSelfRemoveTo(mount.uid);
			mount.UnitOtherRemoveTo(unit.uid);
		}
	}
	
	public void UnitSelfRemoveFrom(string uid, string mountUid)
	{
		var unit = GetUnitByUid(uid);
		var mount = GetUnitByUid(mountUid);

		if (unit != null && mount != null)
		{
			unit.transform.SetParent(mount.transform.parent, true);
			unit.UnitSelfRemoveTo(mount.uid);
			mount.UnitOtherRemoveTo(unit.uid);
		}
	}

	public void UnitOtherRemoveFromSelf(string uid, string childUid)
	{
		var unit = GetUnitByUid(uid);
		var child = GetUnitByUid(childUid);
		
		if (unit != null && child != null)
		{
			// The child goes back under the shared monster root rather than the parent's parent.
			child.transform.SetParent(FrameworkManager<SceneManager>.Instance.monsterRoot.transform, true);
			unit.UnitOtherRemoveTo(child.uid);
			child.UnitSelfRemoveTo(unit.uid);
		}
	}

	public void UnitSelfSetPosition(string uid, string pos)
	{
		var unit = GetUnitByUid(uid);
		// Only attached units, those with a group parent, are moved, and the position is local to
		// the current parent.
		if (unit != null && unit.groupParent != null)
		{
			unit.transform.localPosition = GameUtils.GetVector3FromString(pos);
		}
	}

	// set return point
	public void UnitSelfSetPoint(string uid, string tag)
	{
		var unit = GetUnitByUid(uid);
		if (unit != null && unit.groupParent != null)
		{
			var parent = GetUnitByUid(unit.groupParent);
			if (parent != null)
			{
				// A tag of "2" looks up the parent's "Group2" point; the unit is then snapped to
				// that point with zero local position and rotation.
				var point = parent.GetTag(string.Format("Group{0}", tag));
				if (point != null)
				{
					unit.transform.SetParent(point.transform);
					unit.transform.localPosition = Vector3.zero;
					unit.transform.localEulerAngles = Vector3.zero;
				}
			}
		}
	}

	public void UnitOtherPlayNode(string id)
	{
		// Takes a comma-separated list of map item ids, such as "3,5", and plays the AI node of
		// the first live unit for each id.
		var ids = id.Split(',');
		foreach (var item in ids)
		{
			var unit = GetUnitById(int.Parse(item));
			if (unit != null && unit.ComAIUnit != null)
			{
				unit.ComAIUnit.PlayNode();
			}
		}
	}

	// 所有的Unit停止动作和action
	public void StopAllUnit()
	{
		// Clearing the timers also stops pending spawns and the range-trigger check; item units
		// are not stopped, because only monster and FPS player AI is handled.
		TimeManager.Clear();

		if (m_UnitList != null)
		{
			foreach (var item in m_UnitList)
			{
				if (item.Value != null)
				{
					if (item.Value.ComAIUnit is ComAIMonster)
					{
						(item.Value.ComAIUnit as ComAIMonster).Stop();
					}
					if (item.Value.ComAIUnit is ComAIFPSPlayer)
					{
						(item.Value.ComAIUnit as ComAIFPSPlayer).Stop();
					}
				}
			}
		}
	}

	// 和地图制定相关
	// event 
	
	private void MapInitHandler()
	{
		// This guard means that repeated "Battle.Map.Init" events build the map only once until
		// Reset clears the flag.
		if (!m_IsAuto)
		{
			m_IsAuto = true;
			InitMap();
		}
	}

	private void OnDeathHandler(string uid)
	{
		Debug.Log("Death UID:" + uid);
		
		GameUnit unitGo = null;
		foreach (var item in m_UnitList)
		{
			if (item.Key == uid)
			{
				unitGo = item.Value;
				break;
			}
		}

		if (unitGo != null)
		{
			if (unitGo.unitType == UnitType.Monster || unitGo.unitType == UnitType.Item)
			{
				var id = unitGo.id;
				// The entry is kept with a null value instead of being removed, so lookups then
				// return null for this uid.
				m_UnitList[unitGo.uid] = null;
				// dispose unit
				unitGo.DelayDispose();

				// end
				if (m_MapXmlData.endConditions != null)
				{
					int conditionNum = 0;
					if (unitGo.unitType == UnitType.Monster)
					{
						m_KillCount++;
					}
					// Each death counts once, however many conditions read it.
					if (m_KillIdAndCountList.ContainsKey(id))
					{
						m_KillIdAndCountList[id]++;
					}
					else
					{
						m_KillIdAndCountList.Add(id, 1);
					}
					foreach (var condition in m_MapXmlData.endConditions)
					{
						switch (condition.conditionType)
						{
							case UnitConditionType.KillId:
								// The id list holds each id once, so a KillId condition adds at
								// most one to the total.
								if (!m_KillIdList.Contains(id))
								{
									m_KillIdList.Add(id);
								}

								foreach (var item in m_KillIdList)
								{
									if (int.Parse(condition.value) == item)
									{
										conditionNum++;
									}
								}
								break;
							case UnitConditionType.KillCount:
								// Like the other goals, it stays met once the count is reached.
								if (int.Parse(condition.value) <= m_KillCount)
								{
									conditionNum++;
								}
								break;
							case UnitConditionType.KillIdAndCount:
								// The value has the form "id,count"; for example, "12,3" is met
								// once three units from map item 12 have died.
								var args = condition.value.Split(',');
								var killId = int.Parse(args[0]);
								var killCount = int.Parse(args[1]);
								foreach (var item in m_KillIdAndCountList)
								{
									if (item.Key == killId)
									{
										if (item.Value >= killCount)
										{
											conditionNum++;
										}
									}
								}
								break;
						}
					}
					// Every condition must be met at the same time; for example, with KillCount 5
					// and KillId 12, the battle ends on the death that makes both true.
					if (conditionNum >= m_MapXmlData.endConditions.Length)
					{
						EndHandler();
					}
				}
			}
			else if (unitGo.unitType == UnitType.Player)
			{
				// Online, a dead local player who is not already watching a live player gets a
				// black overlay and follows the first live teammate, or keeps their own camera
				// when none is alive.
				if (m_NetType == NetType.Online)
				{
					bool isWatchingOther = false;
					// 是否在观察其他人
					if (!string.IsNullOrEmpty(SingletonMonoBehaviour<PVPManager>.Instance.followPlayerUid))
					{
						GameUnit unit = SingletonMonoBehaviour<MapManager>.Instance.GetUnitByUid(SingletonMonoBehaviour<PVPManager>.Instance.followPlayerUid);
						if (unit != null && unit.IsLive())
						{
							isWatchingOther = true;
						}
					}
					
					if (!SingletonMonoBehaviour<PVPManager>.Instance.mainPlayer.GameUnit.IsLive() && !isWatchingOther)
					{
						BaseWindow<FPSWindow>.Instance.controlPanel.RefreshGun(0);
						// 覆盖黑色板
						BaseWindow<FPSWindow>.Instance.controlPanel.damageImg.color = Color.black;

						var teamPlayers = SingletonMonoBehaviour<PVPManager>.Instance.GetTeamById(SingletonMonoBehaviour<PVPManager>.Instance.mainPlayerTid);
						bool isFollowing = false;
						foreach (var player in teamPlayers)
						{
							// start follow
							if (player.GameUnit.uid != SingletonMonoBehaviour<PVPManager>.Instance.mainPlayerUid && player.GameUnit.IsLive())
							{
								isFollowing = true;
								player.SetCamera(false);
								break;
							}
						}
						if (!isFollowing)
						{
							SingletonMonoBehaviour<PVPManager>.Instance.mainPlayer.SetCamera(false);
						}
					}
				}
				else
				{
					EventManager.TriggerEvent("Battle.GameOver", false);
				}
			}
		}
	}

	private int GetStarCondition()
	{
		return 0;
	}
	
	/// <summary>
	/// Stops all timers and unit actions before announcing the win, so no spawn or AI step runs
	/// after "Battle.GameOver".
	/// </summary>
	public void EndHandler()
	{
		TimeManager.Clear();
		// 敌人所有的停止动作
		StopAllUnit();

		EventManager.TriggerEvent("Battle.GameOver", true);
	}

	// 用于场景卸载时注销本类
	private void CloseHandler()
	{

	}

	/// <summary>
	/// Puts the static settings back to their defaults and nulls the unit, item and uid tables, so
	/// any later call that reads them without a null check would throw.
	/// </summary>
	public override void Dispose()
	{
		TimeManager.Clear();
		SDKManager.Instance.Clear();
		// 摄像机重置
		FrameworkManager<SceneManager>.Instance.sceneCamera.transform.parent = null;

		// 主角摄像机重置
		if (m_FPSPlayerController != null)
		{
			m_FPSPlayerController.Dispose();
		}
		m_FPSPlayerController = null;
		m_PVPPlayerController = null;
		m_MainPlayerUnit = null;
		m_MapXmlData = null;
		m_IsAuto = false;
		
		m_IsMove = false;
		m_IsMove = false;
		m_ModeType = ModeType.VR;
		m_NetType = NetType.Offline;
		m_MapCampType = MapCampType.None;

		// 单位列表重置
		foreach (var item in m_UnitList)
		{
			if (item.Value != null)
			{
				item.Value.Dispose();
				if (item.Value.gameObject != null)
				{
					UnityEngine.Object.Destroy(item.Value.gameObject);
				}
			}
		}
		m_UnitList.Clear();
		m_UnitList = null;

		m_MapItemList.Clear();
		m_MapItemList = null;
		m_UnitIdList.Clear();
		m_UnitIdList = null;
		m_UnitCount = 0;
		
		
		// 用于场景卸载时注销本类
		EventManager.RemoveEventListener<string>("Battle.Unit.Destroy", OnDeathHandler);
		EventManager.RemoveEventListener("Scene.Befor", CloseHandler);
		EventManager.RemoveEventListener("Battle.Map.Init", MapInitHandler);
	}
}
