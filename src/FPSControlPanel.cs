/*
 * Runs the in-battle HUD of the shooter. Init finds the child widgets by path, binds the SDK key
 * and joystick callbacks and the button handlers, and subscribes to battle events; Dispose kills
 * the tweens, removes the timers and unsubscribes the same handlers. Key and button presses route
 * into the map's PlayerController or into AttackHandler, which fires through a repeating
 * TimeManager timer. SetGuns has to run before the gun button or any firing, since both index
 * m_Guns. Other game code pushes state in through SetTeamList, SetRoundCount, RefreshBulletCount,
 * the CD setters and GameOverHandler.
 */
using DB;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class FPSControlPanel : BasePanel
{
	// player
	public FPSPlayerInfoPanel playerInfoPanel;
	public FPSTargetInfoPanel targetInfoPanel;
	public FPSInfoBarPanel infoBarPanel;
	public FPSMinimapPanel minimapPanel;

	//sight
	public GameObject m_Sight;
	public List<FPSSightItem> m_SightList = new List<FPSSightItem>();

	/// <summary>
	/// Gun ids the player can cycle through, set by SetGuns; m_CurGun is the index of the gun in
	/// use.
	/// </summary>
	private int[] m_Guns;
	private int m_CurGun;
	public Button backBtn;
	public Button gunBtn;
	public Button bulletBtn;
	public Button firstBtn;
	public Button secondBtn;
	public Text bulletTxt;
	public Image m_BulletCDImg;
	public Image m_FirstCDImg;
	/// <summary>
	/// One tween handle is shared by both CD images; m_CDTweenImg records which image it currently
	/// drives.
	/// </summary>
	private object cdTween;
	private Image m_CDTweenImg;

	// states
	private Text m_TimeTxt;
	private GameObject m_TeamNode;
	private Text m_RoundTxt;
	private Text m_Team1Txt;
	private Text m_Team2Txt;
	private List<Image> m_Team1List = new List<Image>();
	private List<Image> m_Team2List = new List<Image>();

	public Image damageImg;
	public object m_DamageTimeId = 0;

	private GameObject m_MissionFailed;
	private GameObject m_MissionCompleted;
	private int m_FadeTimeId;
	private int m_MissionTimeId;

	public FPSControlPanel(GameObject obj) : base(obj)
	{

	}

	private BaseData.AppData m_AppData;
	private PlayerXmlData m_PlayerData;

	public override void Init()
	{
		base.Init();

		m_AppData = BundleManager.GetAppConfig();
		m_PlayerData = CommonData.GetPlayerConfig();

		SDKManager.Instance.onKey1 = OnKey1;
		SDKManager.Instance.onKey2 = OnKey2;
		SDKManager.Instance.onKey3 = OnKey3;
		SDKManager.Instance.onKey4 = OnKey4;
		SDKManager.Instance.onKey5 = OnKey5;
		SDKManager.Instance.onKey6 = OnKey6;
		SDKManager.Instance.onKey7 = OnKey7;
		SDKManager.Instance.onKey8 = OnKey8;
		SDKManager.Instance.onKey9 = OnKey9;
		SDKManager.Instance.onKey10 = OnKey10;
		
		// Joystick input marks the controller as rocker-driven before passing the axes on to Move.
		SDKManager.Instance.onRocker = OnRocker;

		// These three subscriptions are removed in Dispose with the same method groups, so names
		// and signatures must stay in step.
		EventManager.AddEventListener("Scene.Befor", CloseHandler);
		EventManager.AddEventListener<int, int>("Battle.Player.Head", RefreshPlayerHead);
		EventManager.AddEventListener<string>("Battle.Player.Sight.Target", RefreshPlayerSightTarget);

		playerInfoPanel = new FPSPlayerInfoPanel(MyFindChild("PlayerInfoPanel"));
		targetInfoPanel = new FPSTargetInfoPanel(MyFindChild("TargetInfoPanel"));
		infoBarPanel = new FPSInfoBarPanel(MyFindChild("InfoBarPanel"));
		infoBarPanel.SetCamera(FrameworkManager<SceneManager>.Instance.sceneCamera,
			FrameworkManager<SceneManager>.Instance.uiCamera);
		minimapPanel = new FPSMinimapPanel(MyFindChild("TopElements/RingRadar/MinmapPanel"));

		// Sibling index 0 draws the sight prefab first, and so beneath the rest of the panel's UI.
		m_Sight = FrameworkManager<ResourceManager>.Instance.Instantiate("Prefabs/UI/Sight.prefab");
		m_Sight.transform.SetParent(transform, false);
		m_Sight.transform.SetSiblingIndex(0);

		// Passing true also collects sight items on inactive objects, which RefreshGun switches on
		// and off.
		FPSSightItem[] items = gameObject.GetComponentsInChildren<FPSSightItem>(true);
        for (int i = 0; i < items.Length; ++i)
        {
			m_SightList.Add(items[i]);
		}

		backBtn = MyGetComponent<Button>("TopElements/ContourWeapons/PauseButton");
		gunBtn = MyGetComponent<Button>("Button/Gun");
		bulletBtn = MyGetComponent<Button>("Button/Bullet");
		bulletTxt = MyGetComponent<Text>("Button/Bullet/Text");
		m_BulletCDImg = MyGetComponent<Image>("Button/Bullet/CD");
		firstBtn = MyGetComponent<Button>("Button/Weapons/First");
		m_FirstCDImg = MyGetComponent<Image>("Button/Weapons/First/CD");
		secondBtn = MyGetComponent<Button>("Button/Weapons/Second");
		damageImg = MyGetComponent<Image>("Damage");

		m_TimeTxt = MyGetComponent<Text>("TopElements/Statistics/Timer");
		m_TeamNode = MyFindChild("TopElements/Statistics/Team");
		m_TeamNode.SetActive(false);
		m_RoundTxt = MyGetComponent<Text>("TopElements/Statistics/Team/Count");
		m_Team1Txt = MyGetComponent<Text>("TopElements/Statistics/Team/Count1");
		m_Team2Txt = MyGetComponent<Text>("TopElements/Statistics/Team/Count2");
		// Each team row has five icon slots named 1 to 5; TeamListHandler indexes exactly five
		// entries per list.
		for (int i = 0; i < 5; ++i)
		{
			m_Team1List.Add(MyGetComponent<Image>(string.Format("TopElements/Statistics/Team/Team1/{0}", i + 1)));
			m_Team2List.Add(MyGetComponent<Image>(string.Format("TopElements/Statistics/Team/Team2/{0}", i + 1)));
		}

		m_MissionFailed = MyFindChild("Elements/MissionFailed");
		m_MissionCompleted = MyFindChild("Elements/MissionCompleted");

		UIListener.Get(gunBtn).onClick += (go) =>
		{
			// Cycles to the next gun and wraps to the first; with three guns, index 2 goes back to
			// 0.
			m_CurGun++;
			if (m_CurGun >= m_Guns.Length)
			{
				m_CurGun = 0;
			}
			RefreshGun(m_Guns[m_CurGun]);
			RefreshSight();
		};

		UIListener.Get(backBtn).onClick += (go) =>
		{
			CommonData.FPSBackMainMenu();
		};

		UIListener.Get(bulletBtn).onClick += (go) =>
		{
			AttackHandler(false);
		};
		UIListener.Get(bulletBtn).onDown += (go) =>
		{
			// Firing on press is gated: with isBle set and outside the editor, SDKManager.isRight
			// must hold and, when isKey is set in the app config, the player config must also have
			// isKey. Failing either check shows a tip instead. In the editor or without isBle it
			// fires directly.
			if (m_AppData != null && m_PlayerData != null)
            {
				if (m_AppData.info.isBle && !Application.isEditor)
				{
					if (SDKManager.isRight)
					{
						if (m_AppData.info.isKey)
						{
							if (m_PlayerData.isKey)
							{
								AttackHandler(true);
							}
							else
							{
								BaseWindow<BoxWindow>.Instance.ShowOk(CommonData.GetText("common_tips_cdkey1"));
							}
						}
						else
                        {
							AttackHandler(true);
						}
					}
					else
					{
						BaseWindow<BoxWindow>.Instance.ShowOk(CommonData.GetText("common_tips_open_ble"));
					}
				}
				else
                {
					AttackHandler(true);
				}
			}
		};
		// Release stops the repeating fire started on press; a click also stops it.
		UIListener.Get(bulletBtn).onUp += (go) =>
		{
			AttackHandler(false);
		};

		UIListener.Get(firstBtn).onDown += (go) =>
		{
			// In move mode this button moves forward while held; otherwise only the release acts,
			// as a special attack.
			if (MapManager.IsMove)
			{
				SingletonMonoBehaviour<MapManager>.Instance.PlayerController.MoveForward(true);
			}
		};
		UIListener.Get(firstBtn).onUp += (go) =>
		{
			if (MapManager.IsMove)
			{
				SingletonMonoBehaviour<MapManager>.Instance.PlayerController.MoveForward(false);
			}
			else
			{
				SingletonMonoBehaviour<MapManager>.Instance.PlayerController.SpecialAttack();
			}
		};

		UIListener.Get(secondBtn).onUp += (go) =>
		{
			SingletonMonoBehaviour<MapManager>.Instance.PlayerController.ReplaceClip();
		};

		// The target panel stays hidden until a sight target uid arrives.
		targetInfoPanel.gameObject.SetActive(false);

		InitTimer();
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();

		// The sub-panels are null after Dispose, and these checks tolerate that.
		if (minimapPanel != null)
        {
			minimapPanel.FixedUpdate();
		}
		if (infoBarPanel != null)
        {
			infoBarPanel.FixedUpdate();
        }
	}

	public override void Dispose()
	{
		base.Dispose();

		playerInfoPanel.Dispose();
		playerInfoPanel = null;
		targetInfoPanel.Dispose();
		targetInfoPanel = null;
		infoBarPanel.Dispose();
		infoBarPanel = null;
		minimapPanel.Dispose();
		minimapPanel = null;

		foreach (FPSSightItem item in m_SightList)
		{
			item.Dispose();
		}
		m_SightList.Clear();
		m_SightList = null;

		m_Guns = null;
		m_CurGun = 0;
		UIListener.Clear(backBtn);
		backBtn = null;
		UIListener.Clear(gunBtn);
		gunBtn = null;
		UIListener.Clear(bulletBtn);
		bulletBtn = null;
		UIListener.Clear(firstBtn);
		firstBtn = null;
		UIListener.Clear(secondBtn);
		secondBtn = null;
		bulletTxt = null;
		m_BulletCDImg = null;
		m_FirstCDImg = null;
		damageImg = null;
		if (cdTween != null)
		{
			DOTween.Kill(cdTween);
		}
		cdTween = null;
		if (m_DamageTimeId != null)
		{
			DOTween.Kill(m_DamageTimeId);
		}
		m_DamageTimeId = null;
		m_MissionFailed = null;
        m_MissionCompleted = null;

        // An m_TimeId of 0 means no firing timer is running.
        if (m_TimeId != 0)
        {
			TimeManager.Remove(m_TimeId);
        }
		m_TimeId = 0;
		TimeManager.Remove(m_MatchTimeId);
		TimeManager.Remove(m_FadeTimeId);
		TimeManager.Remove(m_MissionTimeId);

		EventManager.RemoveEventListener("Scene.Befor", CloseHandler);
		EventManager.RemoveEventListener<int, int>("Battle.Player.Head", RefreshPlayerHead);
		EventManager.RemoveEventListener<string>("Battle.Player.Sight.Target", RefreshPlayerSightTarget);
	}

	// ------------------------ time ------------------------

	int m_TimeId;
	int m_MatchTimeId;

	public void InitTimer()
    {
		m_TimeTxt.text = string.Format("{0:00}:{1:00}", 0, 0);

		int secTotal = 0;
		int min = 0;
		int hour = 0;
		int sec = 0;

		// Each tick adds one to secTotal and shows it as minutes and seconds, so 125 becomes
		// 02:05. The counters live in this closure, so each InitTimer call starts again from zero.
		m_MatchTimeId = TimeManager.Add(1, -1, () =>
		{
			secTotal++;
			sec = secTotal;
			hour = sec / 3600;
			min = (sec % 3600) / 60;
			sec = sec % 60;
			m_TimeTxt.text = string.Format("{0:00}:{1:00}", min, sec);
		});
	}

	// ------------------------ state ------------------------

	public void SetTeamList(int team, int total, int live)
    {
		// Any team value other than 1 updates the second team's row; the team block becomes
		// visible after the first call.
		if (team == 1)
        {
			TeamListHandler(m_Team1List, total, live);
        }
		else
        {
			TeamListHandler(m_Team2List, total, live);
		}

		m_TeamNode.SetActive(true);
	}

	private void TeamListHandler(List<Image> list, int total, int live)
    {
		// Slots below total are shown, and those below live are white while the rest are gray;
		// total 4 with live 2 gives two white, two gray and one hidden slot.
		for (int i = 0; i < 5; ++i)
        {
			list[i].gameObject.SetActive(i < total);
			list[i].color = i < live ? Color.white : Color.gray;
		}
	}

	public void SetRoundCount(int total, int current, int team1, int team2)
    {
		// Shown as current over total, for example 2/5.
		m_RoundTxt.text = string.Format("{0}/{1}", current, total);
		m_Team1Txt.text = string.Format("{0}", team1);
		m_Team2Txt.text = string.Format("{0}", team2);
	}

	// ------------------------ 事件处理 ------------------------

	private void OnKey1()
	{
		// Key 1 applies the same isKey check as the bullet button but without the isBle test, then
		// defers to BulletHandler.
		if (m_AppData != null && m_PlayerData != null)
        {
			if (m_AppData.info.isKey)
			{
				if (m_PlayerData.isKey)
				{
					BulletHandler();
				}
				else
				{
					BaseWindow<BoxWindow>.Instance.ShowOk(CommonData.GetText("common_tips_cdkey1"));
				}
			}
			else
			{
				BulletHandler();
			}
		}
	}

	private void BulletHandler()
    {
		// During play the key fires unless a story is showing, and it also calls PlayStory(0).
		// After an offline result it reloads the map after a loss or loads the next one after a
		// win.
		if (CommonData.isPlaying)
		{
			if (!BaseWindow<StoryWindow>.Instance.isStory)
			{
				AttackHandler(true);
			}
			BaseWindow<StoryWindow>.Instance.PlayStory(0);
		}
		else if (CommonData.isResult && MapManager.NetType == GameEditor.NetType.Offline)
		{
			AttackHandler(false);
			if (!CommonData.isVictory)
			{
				CommonData.ReloadCurrentMap();
			}
			else
			{
				CommonData.LoadNextMap();
			}
		}
	}

	private void OnKey2()
	{
		AttackHandler(false);
	}

	private void OnKey3()
	{
		if (MapManager.IsMove)
        {
			SingletonMonoBehaviour<MapManager>.Instance.PlayerController.MoveForward(true);
		}
	}

	/// <summary>
	/// Matches the first button's release: it stops moving forward in move mode, and otherwise
	/// performs a special attack.
	/// </summary>
	private void OnKey4()
	{
		if (MapManager.IsMove)
		{
			SingletonMonoBehaviour<MapManager>.Instance.PlayerController.MoveForward(false);
		}
		else
		{
			SingletonMonoBehaviour<MapManager>.Instance.PlayerController.SpecialAttack();
		}
	}

	private void OnKey5()
	{
		SingletonMonoBehaviour<MapManager>.Instance.PlayerController.ReplaceClip();
	}

	private void OnKey6()
	{

	}

	private void OnKey7()
	{

	}

	private void OnKey8()
	{

	}

	private void OnKey9()
	{

	}

	private void OnKey10()
	{

	}

	private void OnRocker(float x, float y)
	{
		SingletonMonoBehaviour<MapManager>.Instance.PlayerController.isRocker = true;
		SingletonMonoBehaviour<MapManager>.Instance.PlayerController.Move(x, y);
	}

	// ------------------------ sight ------------------------

	public void SetGuns(int[] list)
	{
		// A null or empty list falls back to the SDK's default guns.
		if (list == null || list.Length == 0)
        {
			list = SDKManager.defaultGuns;
        }

		m_Guns = list;
		// Random.Range with int bounds excludes the upper bound, so the start index is always a
		// valid index into m_Guns.
		m_CurGun = UnityEngine.Random.Range(0, m_Guns.Length);
		RefreshGun(m_Guns[m_CurGun]);
		RefreshSight();
	}

	private FPSSightItem GetSightItem(int id)
    {
		DBGun vo = CommonData.GetGun(id);
		// A sight is matched by its GameObject name against the gun's sight field.
		foreach (FPSSightItem sight in m_SightList)
		{
			if (sight.name == vo.sight)
			{
				return sight;
			}
		}

		return null;
	}

	private void RefreshSight()
    {
		FPSSightItem item = GetSightItem(m_Guns[m_CurGun]);
		// The gun change is broadcast, with the sight's position, only when a matching sight
		// exists.
		if (item != null)
		{
			Vector3 pos = item.GetSightPosition();
			EventManager.TriggerEvent("Battle.Player.Change.Gun", m_Guns[m_CurGun], pos);
		}
	}

	public void RefreshGun(int id)
    {
		DBGun vo = CommonData.GetGun(id);
		// Only sights whose name equals the gun's sight stay active; an unknown gun id hides them
		// all.
		for (int i = 0; i < m_SightList.Count; ++i)
        {
			if (vo != null)
			{
				m_SightList[i].gameObject.SetActive(m_SightList[i].name == vo.sight);
			}
			else
            {
				m_SightList[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Firing repeats on a timer at the gun's cd interval, up to 1000 shots, and stops itself when
	/// the bullets run out. The old timer is removed before a new one starts.
	/// </summary>
	public void AttackHandler(bool play)
	{
		// Firing starts only while a match is playing; the else branch, which includes play
		// requests outside a match, removes the timer.
		if (play && CommonData.isPlaying)
		{
			if (m_TimeId != 0)
			{
				TimeManager.Remove(m_TimeId);
			}

			var gid = m_Guns[m_CurGun];
			DBGun vo = CommonData.GetGun(gid);
			if (vo != null && SingletonMonoBehaviour<MapManager>.Instance.PlayerController.GetBulletCount() > 0)
            {
                // The first shot fires at once; the timer adds later shots at vo.cd intervals.
                EventManager.TriggerEvent("Battle.Player.Attack", gid);
                
				m_TimeId = TimeManager.Add(vo.cd, 1000, () =>
				{
					// The bullet count is rechecked on each tick, and at zero the handler calls
					// itself with false to remove its own timer.
					if (SingletonMonoBehaviour<MapManager>.Instance.PlayerController.GetBulletCount() > 0)
                    {
						EventManager.TriggerEvent("Battle.Player.Attack", gid);
                    }
					else
                    {
						AttackHandler(false);
					}
				});
			}
		}
		else
		{
			if (m_TimeId != 0)
			{
				TimeManager.Remove(m_TimeId);
			}
		}
	}

	// ------------------------ bullet && cd ------------------------

	public void RefreshBulletCount(int cur, int max)
    {
		bulletTxt.text = string.Format("{0}", cur, max);
	}

	public void SetBulletCD(float time)
    {
		SetCD(m_BulletCDImg, time);
	}

	public void SetFirstCD(float time)
	{
		SetCD(m_FirstCDImg, time);
	}

	/// <summary>
	/// A zero time hides the fill at once; otherwise it drains from full to empty over time seconds
	/// and hides at 0. Both images share one tween handle, which a zero time kills only when it
	/// is this image's.
	/// </summary>
	private void SetCD(Image img, float time)
	{
		if (time == 0)
        {
			img.gameObject.SetActive(false);
			if (m_CDTweenImg == img)
			{
				DOTween.Kill(cdTween);
			}
		}
		else
        {
			img.gameObject.SetActive(true);
			img.fillAmount = 1;
			m_CDTweenImg = img;
			// The getter reads the live fillAmount, which starts at the 1 set above, and the tween
			// drives it to 0 over time.
			cdTween = DOTween.To(() => { return img.fillAmount; },
			(x) =>
			{
				img.fillAmount = x;
				if (x == 0)
                {
					img.gameObject.SetActive(false);
				}
			}, 0, time);
		}
	}

	// ------------------------ player head ------------------------

	private void RefreshPlayerHead(int curHp, int maxHp)
    {
		playerInfoPanel.RefreshPlayerHp(curHp, maxHp);
		RefreshPlayerDamage(curHp, maxHp);
	}

	private void RefreshPlayerSightTarget(string uid)
    {
		if (uid != null)
        {
			// The uid is looked up in the map, and the target panel then shows that unit's hp.
			GameUnit unit = SingletonMonoBehaviour<MapManager>.Instance.GetUnitByUid(uid);
			targetInfoPanel.gameObject.SetActive(true);
			targetInfoPanel.RefreshUnitHead(unit.hp, unit.maxHp);
		}
		else
        {
			targetInfoPanel.gameObject.SetActive(false);
		}

		// The info bar receives the uid in both cases, null included.
		infoBarPanel.RefreshUnitHead(uid);
	}

	private void RefreshPlayerDamage(int curHp, int maxHp)
	{
		// Any running damage tween is killed before the overlay colour is set directly.
		if (m_DamageTimeId != null)
		{
			DOTween.Kill(m_DamageTimeId);
		}
		damageImg.gameObject.SetActive(true);
		// Overlay opacity is the fraction of hp lost: 25 of 100 hp gives alpha 0.75, and full hp
		// gives 0.
		damageImg.color = new Color(1, 1, 1, (float)(maxHp - curHp) / (float)maxHp);
	}
	// ------------------------ battle ------------------------

	public void GameOverHandler(bool victory)
	{
		// Clearing isPlaying first makes any later AttackHandler(true) call do nothing.
		CommonData.isPlaying = false;

		AttackHandler(false);

		SingletonMonoBehaviour<MapManager>.Instance.PlayerController.GameOver();

		damageImg.gameObject.SetActive(true);
		damageImg.color = new Color(0, 0, 0, 0);
		float alpha = 0;
		// Twenty steps of 0.05 take the overlay from clear to opaque black.
		m_FadeTimeId = TimeManager.Add(0.05f, 20, () =>
		{
			alpha += 0.05f;
			damageImg.color = new Color(0, 0, 0, alpha);
        });
		
		// After the delay, only one of the two result banners is shown, chosen by victory.
		m_MissionTimeId = TimeManager.Add(2, () => {
			m_MissionCompleted.SetActive(victory);
			m_MissionFailed.SetActive(!victory);
		});
	}

	public void CloseHandler()
    {

    }
}
