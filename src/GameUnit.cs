/*
 * Sets up and runs one unit on a map. Init copies stats from its map entry and unit data, scaling
 * hp, attack and defense by level, and giving units without a network component a random 0–20%
 * boost to range and speeds. It also parses the threat and animation strings, gathers colliders,
 * the bullet point and tags from the children, and wires in the AI and network components. Damage
 * goes through GetDamage, which filters by camp mode and network role before GetDamageHandler
 * lowers hp and tells the AI. PlayState keeps one pending trigger timer and one end timer in
 * shared ids that later calls and Dispose cancel. The string-driven Change methods all go through
 * ChangeAttributeValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameEditor;
using UnityEngine;
public class GameUnit : MonoBehaviour
{
	/// <summary>
	/// Filled by Init from the map entry's "key,value;key,value" string; a repeated key keeps the
	/// last value.
	/// </summary>
	public Dictionary<int, int> threatList = new Dictionary<int, int>();

	/// <summary>
	/// One entry parsed by FormatAnimations; speed and trigger stay at 1 when their fields are
	/// missing or empty.
	/// </summary>
	public class AnimationItem
	{
		public GameUnit.AnimationType type;

		public string animation;

		public float speed = 1f;

		public float trigger = 1f;
	}

	/// <summary>
	/// PlayState calls both its callbacks with Idle, whatever state was requested.
	/// </summary>
	public delegate void AnimationDelegate(GameUnit.AnimationType type = GameUnit.AnimationType.Idle);

	/// <summary>
	/// Values are grouped in tens so FormatAnimations can cast the parsed number straight across:
	/// "40" gives Attack and "1003" gives Custom3. A number with no named value is still cast
	/// without error.
	/// </summary>
	public enum AnimationType
	{
		None,
		None1,
		None2,
		None3,
		Idle = 10,
		Idle1,
		Idle2,
		Idle3,
		Walk = 20,
		Walk1,
		Walk2,
		Walk3,
		Run = 30,
		Run1,
		Run2,
		Run3,
		Attack = 40,
		Attack1,
		Attack2,
		Attack3,
		Hit = 50,
		Hit1,
		Hit2,
		Hit3,
		Death = 60,
		Death1,
		Death2,
		Death3,
		Jump = 70,
		Jump1,
		Jump2,
		Jump3,
		Squat = 80,
		Squat1,
		Squat2,
		Squat3,
		Custom = 1000,
		Custom1,
		Custom2,
		Custom3,
		Custom4,
		Custom5,
		Custom6,
		Custom7,
		Custom8,
		Custom9
	}

	public enum CameraType
	{
		FirstPerson_Idle,
		FirstPerson_Walk,
		FirstPerson_Run,
		FirstPerson_Attack,
		FirstPerson_Hit,
		FirstPerson_Death
	}

	/// <summary>
	/// Init compares each child BoxCollider's name with these names through ToString, so a collider
	/// must be named exactly "NormalCollider", "SuperCollider" or "TriggerCollider" to be sorted
	/// into a list.
	/// </summary>
	private enum ColliderType
	{
		NormalCollider,
		SuperCollider,
		TriggerCollider
	}

	public enum PointType
	{
		BulletPoint
	}

	public int id;

	public string uid;

	public float height;

	public float gravity;

	public float jumpForce;

	public int hp;

	public int maxHp;

	public int attack;

	public int attackDistance;

	public int attackAngle;

	public float attackInterval;

	public int defense;

	public float moveSpeed;

	public float moveSpeedUnit;

	public float rotateSpeed;

	public UnitMoveType moveType;

	public UnitType unitType;

	public CampType campType;

	public bool isCollider = true;

	public bool isInvulnerable;

	public bool isPaBody;

	public bool isShowSight;

	public string threatUid;

	public int threatId;

	public Transform targetTransform;

	/// <summary>
	/// When targetRotation is non-zero, FixedUpdate rotates toward it; otherwise it turns toward
	/// targetPos.
	/// </summary>
	public Vector3 targetPos;

	public Vector3 targetRotation;

	public Vector3 moveDirection = Vector3.zero;

	public Vector3 movePos;

	public bool isGrounded = true;

	public bool isMove;

	public bool isRotate;

	private MapXmlItem m_MapItem;

	private UnitXmlData m_UnitData;

	private BoxCollider[] m_Colliders;

	private List<BoxCollider> m_NormalColliderList = new List<BoxCollider>();

	private List<BoxCollider> m_SuperColliderList = new List<BoxCollider>();

	private List<BoxCollider> m_TriggerColliderList = new List<BoxCollider>();

	private GameObject m_BulletPoint;

	private List<CustomTag> m_TagList = new List<CustomTag>();

	public GameObject model;

	private Animation m_Animation;

	private List<AnimationItem> m_AnimationItemList = new List<AnimationItem>();

	private ComAIUnit m_ComAIUnit;

	private ComNetUnit m_ComNetUnit;

	private string m_CurAnimationName;

	private AnimationType m_CurAnimationType;

	private bool m_IsLoop;

	private bool m_IsPlay;

	private bool m_IsFirst;

	/// <summary>
	/// Timer ids from TimeManager.Add; 0 means no timer is pending.
	/// </summary>
	private int m_AnimationEndTimeId;

	private int m_AnimationTriggerTimeId;

	public int sequenceIndex = -1;

	public int nodeIndex = -1;

	public bool isSequence;

	public MapXmlUnitSequence actionSequence;

	public string groupParent;

	/// <summary>
	/// Holds uids added by UnitOtherAddTo; duplicates are allowed, and Remove drops one occurrence.
	/// </summary>
	public List<string> groupChild = new List<string>();

	public UnitXmlData UnitData
	{
		get
		{
			return this.m_UnitData;
		}
	}

	public MapXmlItem MapItemData
	{
		get
		{
			return this.m_MapItem;
		}
	}

	public List<AnimationItem> AnimationItemList
	{
		get
		{
			return this.m_AnimationItemList;
		}
	}

	public ComAIUnit ComAIUnit
	{
		get
		{
			return this.m_ComAIUnit;
		}
		set
		{
			this.m_ComAIUnit = value;
		}
	}

	public ComNetUnit ComNetUnit
	{
		get
		{
			return this.m_ComNetUnit;
		}
		set
		{
			this.m_ComNetUnit = value;
		}
	}

	public AnimationType CurAnimationType
	{
		get
		{
			return this.m_CurAnimationType;
		}
	}

	private void Start()
	{
	}

	/// <summary>
	/// Level multiplies hp, attack and defense only, so data.hp 100 at level 3 gives hp and maxHp
	/// 300. Reset calls this again at level 1.
	/// </summary>
	public void Init(string uid, MapXmlItem item, UnitXmlData data, ComAIUnit ai, ComNetUnit net, int level = 1)
	{
		this.m_MapItem = item;
		this.m_UnitData = data;
		this.uid = uid;
		if (item != null)
		{
			this.id = item.id;
			this.actionSequence = item.actionSequence;
			this.threatId = item.threatId;
			// "3,10;5,20" gives threatList[3]=10 and threatList[5]=20. An empty segment, as after
			// a trailing ';', is skipped, but a segment without a comma fails at parts[1].
			string[] pairs = item.threatList.Split(new char[]
			{
				';'
			});
			for (int i = 0; i < pairs.Length; i++)
			{
				string pair = pairs[i];
				if (!string.IsNullOrEmpty(pair))
				{
					string[] parts = pair.Split(new char[]
					{
						','
					});
					this.threatList[int.Parse(parts[0])] = int.Parse(parts[1]);
				}
			}
		}
		if (data != null)
		{
			this.hp = (this.maxHp = data.hp * level);
			this.attack = data.attack * level;
			this.defense = data.defense * level;
			this.height = data.height;
			this.gravity = data.gravity;
			this.jumpForce = data.jumpForce;
			this.attackAngle = data.attackAngle;
			this.attackInterval = data.attackInterval;
			this.moveSpeedUnit = data.moveSpeedUnit;
			// With a network component the data values are used as they are. Otherwise each is
			// multiplied by a random 1–1.2, for example attackDistance 10 × 1.13 = 11.3, which
			// rounds to 11.
			if (net != null)
			{
				this.attackDistance = data.attackDistance;
				this.moveSpeed = data.moveSpeed;
				this.rotateSpeed = data.rotateSpeed;
			}
			else
			{
				this.attackDistance = Mathf.RoundToInt(data.attackDistance * UnityEngine.Random.Range(1f, 1.2f));
				this.moveSpeed = data.moveSpeed * UnityEngine.Random.Range(1f, 1.2f);
				this.rotateSpeed = data.rotateSpeed * UnityEngine.Random.Range(1f, 1.2f);
			}
			this.isPaBody = data.isPaBody;
			this.isCollider = data.isCollider;
			this.isInvulnerable = data.isInvulnerable;
			this.isShowSight = data.isShowSight;
			this.moveType = data.moveType;
			this.unitType = data.unitType;
			this.campType = data.campType;
			this.model = base.gameObject.FindChild(data.model);
			string animations = data.animations;
			if (!string.IsNullOrEmpty(animations))
			{
				this.FormatAnimations(animations);
			}
		}
		// Passing true includes inactive colliders. These go into the array that SetCollider
		// switches, whether or not their names match a type.
		this.m_Colliders = base.gameObject.GetComponentsInChildren<BoxCollider>(true);
		BoxCollider[] colliders = this.m_Colliders;
		for (int j = 0; j < colliders.Length; j++)
		{
			BoxCollider boxCollider = colliders[j];
			if (boxCollider.name == GameUnit.ColliderType.NormalCollider.ToString())
			{
				this.m_NormalColliderList.Add(boxCollider);
			}
			else if (boxCollider.name == GameUnit.ColliderType.SuperCollider.ToString())
			{
				this.m_SuperColliderList.Add(boxCollider);
			}
			else if (boxCollider.name == GameUnit.ColliderType.TriggerCollider.ToString())
			{
				this.m_TriggerColliderList.Add(boxCollider);
			}
		}
		// Without the true argument, inactive children are skipped. The first active "BulletPoint"
		// found is used.
		Transform[] children = base.gameObject.GetComponentsInChildren<Transform>();
		for (int k = 0; k < children.Length; k++)
		{
			Transform child = children[k];
			if (child.gameObject.name == GameUnit.PointType.BulletPoint.ToString())
			{
				this.m_BulletPoint = child.gameObject;
				break;
			}
		}
		CustomTag[] tags = base.gameObject.GetComponentsInChildren<CustomTag>();
		for (int l = 0; l < tags.Length; l++)
		{
			this.m_TagList.Add(tags[l]);
		}
		if (this.model != null)
		{
			this.m_Animation = this.model.GetComponentInChildren<Animation>(true);
		}
		// isSequence is only ever set to true here; no shown code sets it back to false.
		if (item != null && item.actionSequence != null && item.actionSequence.nodes != null)
		{
			this.isSequence = true;
		}
		this.SetCollider(this.isCollider);
		if (ai != null)
		{
			this.m_ComAIUnit = ai;
			this.m_ComAIUnit.Init(this);
		}
		if (net != null)
		{
			this.m_ComNetUnit = net;
			// Off the server this unit is a receiver: it only applies damage that arrives
			// as a message. Otherwise it sends each hit and also applies it locally.
			this.m_ComNetUnit.Init(uid, (CommonData.netType != CommonData.NetType.Server) ? ComNetUnit.Type.Receive : ComNetUnit.Type.Send);
			// Expects "GetDamage,value,fromUid", the format GetDamage sends. It goes straight to
			// GetDamageHandler, so invulnerability and camp checks are not repeated on the
			// receiving side.
			this.m_ComNetUnit.onReceive = delegate(string content)
			{
				string[] fields = content.Split(new char[]
				{
					','
				});
				if (fields[0] == "GetDamage")
				{
					this.GetDamageHandler(int.Parse(fields[1]), fields[2]);
				}
			};
		}
	}

	/// <summary>
	/// Passes the stored item, data and components, so any level scaling from the first Init is
	/// replaced by level 1.
	/// </summary>
	public void Reset()
	{
		this.Init(this.uid, this.m_MapItem, this.m_UnitData, this.m_ComAIUnit, this.m_ComNetUnit, 1);
	}

	/// <summary>
	/// Does nothing once Dispose has set m_Colliders to null.
	/// </summary>
	public void SetCollider(bool active)
	{
		if (this.m_Colliders != null)
		{
			BoxCollider[] colliders = this.m_Colliders;
			for (int i = 0; i < colliders.Length; i++)
			{
				BoxCollider boxCollider = colliders[i];
				boxCollider.enabled = active;
			}
		}
	}

	/// <summary>
	/// Uses the first normal collider and adds its local center.y along world up. For example, a
	/// collider at (2,0,5) with center.y 1 gives (2,1,5). With no normal collider, or after
	/// Dispose, this returns the object's position.
	/// </summary>
	public Vector3 GetCenter()
	{
		if (this.m_Colliders != null)
		{
			foreach (BoxCollider current in this.m_NormalColliderList)
			{
				return current.transform.position + Vector3.up * current.center.y;
			}
		}
		return base.gameObject.transform.position;
	}

	public Vector3 GetBulletPosition()
	{
		if (this.m_BulletPoint != null)
		{
			return this.m_BulletPoint.transform.position;
		}
		return this.GetCenter();
	}

	/// <summary>
	/// Cross-fades over 0.3s only if the Animation has a state with that exact name; any other name
	/// does nothing.
	/// </summary>
	public void PlayAnimation(string name)
	{
		if (this.m_Animation != null)
		{
			IEnumerator enumerator = this.m_Animation.GetEnumerator();
			{
				while (enumerator.MoveNext())
				{
					AnimationState animationState = (AnimationState)enumerator.Current;
					if (animationState.name == name)
					{
						this.m_Animation.CrossFade(name, 0.3f);
					}
				}
			}
		}
	}

	/// <summary>
	/// Matches the tag object's name followed by its Unity tag, so an object "Hand" tagged "Left"
	/// is found with "HandLeft". Returns null when nothing matches.
	/// </summary>
	public GameObject GetTag(string name)
	{
		foreach (CustomTag current in this.m_TagList)
		{
			string fullName = string.Format("{0}{1}", current.name, current.tag);
			if (fullName == name)
			{
				return current.gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Uses the first AnimationItem of the requested type and returns after it. The end delay is
	/// the clip length divided by speed, but never less than trigger: a 2s clip at speed 2 with
	/// trigger 1.5 ends at 1.5s. The trigger timer is set even when no clip plays, and the earlier
	/// call's timers are removed first, so only the latest call's callbacks fire. If no item
	/// matches, trigger and then end run at once, in the same call.
	/// </summary>
	public void PlayState(AnimationType type, bool isLoop = true, AnimationDelegate trigger = null, AnimationDelegate end = null)
	{
		this.m_IsPlay = false;
		if (this.m_AnimationItemList != null)
		{
			foreach (AnimationItem current in this.m_AnimationItemList)
			{
				if (current.type == type)
				{
					// Stays 0 when the item has no clip name or the unit has no Animation, so end
					// then fires at the trigger time.
					float delay = 0f;
					if (!string.IsNullOrEmpty(current.animation) && this.m_Animation != null)
					{
						this.m_CurAnimationType = type;
						this.m_CurAnimationName = current.animation;
						this.m_Animation.CrossFade(this.m_CurAnimationName, 0.2f);
						AnimationState animationState = this.m_Animation[this.m_CurAnimationName];
						this.m_IsLoop = isLoop;
						if (this.m_IsLoop)
						{
							this.m_Animation.wrapMode = WrapMode.Loop;
						}
						else
						{
							this.m_Animation.wrapMode = WrapMode.Once;
						}
						delay = animationState.length / current.speed;
						animationState.speed = current.speed;
						this.m_IsFirst = true;
						this.m_IsPlay = true;
					}
					if (this.m_AnimationTriggerTimeId != 0)
					{
						TimeManager.Remove(this.m_AnimationTriggerTimeId);
					}
					this.m_AnimationTriggerTimeId = TimeManager.Add(current.trigger, delegate
					{
						if (trigger != null)
						{
							trigger(GameUnit.AnimationType.Idle);
						}
					}, TimeManager.TimeType.Normal);
					delay = Mathf.Max(delay, current.trigger);
					if (this.m_AnimationEndTimeId != 0)
					{
						TimeManager.Remove(this.m_AnimationEndTimeId);
					}
					this.m_AnimationEndTimeId = TimeManager.Add(delay, delegate
					{
						if (end != null)
						{
							end(GameUnit.AnimationType.Idle);
						}
					}, TimeManager.TimeType.Normal);
					return;
				}
			}
		}
		if (trigger != null)
		{
			trigger(GameUnit.AnimationType.Idle);
		}
		if (end != null)
		{
			end(GameUnit.AnimationType.Idle);
		}
	}

	/// <summary>
	/// Entries are ';'-separated "type,clip,speed,trigger". Empty or missing fields keep the
	/// defaults (type None, speed 1, trigger 1). For example, "40,attack01,1.5" gives Attack at
	/// speed 1.5 with trigger 1.
	/// </summary>
	private void FormatAnimations(string anims)
	{
		string[] entries = anims.Split(new char[]
		{
			';'
		});
		string[] fields = null;
		for (int i = 0; i < entries.Length; i++)
		{
			string entry = entries[i];
			if (!string.IsNullOrEmpty(entry))
			{
				fields = entry.Split(new char[]
				{
					','
				});
				AnimationItem animationItem = new AnimationItem();
				if (fields.Length >= 1 && !string.IsNullOrEmpty(fields[0]))
				{
					animationItem.type = (AnimationType)int.Parse(fields[0]);
				}
				if (fields.Length >= 2 && !string.IsNullOrEmpty(fields[1]))
				{
					animationItem.animation = fields[1];
				}
				if (fields.Length >= 3 && !string.IsNullOrEmpty(fields[2]))
				{
					animationItem.speed = float.Parse(fields[2]);
				}
				if (fields.Length >= 4 && !string.IsNullOrEmpty(fields[3]))
				{
					animationItem.trigger = float.Parse(fields[3]);
				}
				this.m_AnimationItemList.Add(animationItem);
			}
		}
	}

	/// <summary>
	/// Camp filtering applies only when the attacker's uid resolves to a unit. PVE allows
	/// everything, Team blocks hits from the same camp, and All blocks every hit. A Send unit
	/// broadcasts the hit and applies it here. A Receive unit applies nothing here and waits for
	/// the message handled in Init. A unit with no network component applies the hit directly.
	/// </summary>
	public void GetDamage(int value, string fromUid)
	{
		if (this.isInvulnerable)
		{
			return;
		}
		GameUnit attacker = SingletonMonoBehaviour<MapManager>.Instance.GetUnitByUid(fromUid);
		if (attacker != null)
		{
			if (MapManager.MapCampType != MapCampType.PVE)
			{
				if (MapManager.MapCampType == MapCampType.Team)
				{
					if (attacker.campType == this.campType)
					{
						return;
					}
				}
				else if (MapManager.MapCampType == MapCampType.All)
				{
					return;
				}
			}
		}
		if (this.m_ComNetUnit != null)
		{
			if (this.m_ComNetUnit.type == ComNetUnit.Type.Send)
			{
				this.m_ComNetUnit.Send(string.Format("{0},{1},{2}", "GetDamage", value, fromUid));
			}
			else
			{
				return;
			}
		}
		this.GetDamageHandler(value, fromUid);
	}

	/// <summary>
	/// hp is floored at 0 (hp 5 hit for 8 becomes 0) but has no upper bound here, so a negative
	/// value can raise hp above maxHp.
	/// </summary>
	private void GetDamageHandler(int value, string fromUid)
	{
		this.hp -= value;
		if (this.hp < 0)
		{
			this.hp = 0;
		}
		if (this.m_ComAIUnit != null)
		{
			this.m_ComAIUnit.GetDamage(value, fromUid);
		}
	}

	public bool IsLive()
	{
		return this.hp > 0;
	}

	/// <summary>
	/// Distance is measured in 3D, but the angle ignores height because both directions lose their
	/// y part. attackAngle is the largest allowed deviation to either side, so 45 allows a 90°
	/// cone. For example, a target 5 away and 30° to the right passes with attackDistance 6.
	/// </summary>
	public bool CheckAttackTargetArea()
	{
		if (this.targetTransform != null)
		{
			float distance = Vector3.Distance(base.transform.position, this.targetTransform.position);
			Vector3 forward = base.transform.forward.normalized;
			Vector3 toTarget = (this.targetTransform.position - base.transform.position).normalized;
			forward.y = (toTarget.y = 0f);
			float angle = Vector3.Angle(forward, toTarget);
			if (distance <= this.attackDistance && angle <= this.attackAngle)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Clamped between 0 and the unscaled data height.
	/// </summary>
	public void ChangeHeight(string content)
	{
		this.ChangeAttributeValue(content, 0f, this.m_UnitData.height, ref this.height);
	}

	/// <summary>
	/// Clamped to the unscaled data.hp, not maxHp, and truncated when cast back (7.9 becomes 7).
	/// GetDamage with 0 then runs the usual damage path without changing hp further.
	/// </summary>
	public void ChangeHp(string content)
	{
		float value = this.hp;
		this.ChangeAttributeValue(content, 0f, this.m_UnitData.hp, ref value);
		this.hp = (int)value;
		this.GetDamage(0, null);
	}

	/// <summary>
	/// content is "id,operation", for example "12,-30". The unit is looked up by its map id and
	/// clamped to that unit's own data.hp.
	/// </summary>
	public void ChangeOtherHp(string content)
	{
		string[] fields = content.Split(new char[]
		{
			','
		});
		int id = int.Parse(fields[0]);
		string operation = fields[1];
		GameUnit unit = SingletonMonoBehaviour<MapManager>.Instance.GetUnitById(id);
		if (unit != null)
		{
			float value = unit.hp;
			this.ChangeAttributeValue(operation, 0f, unit.UnitData.hp, ref value);
			unit.hp = (int)value;
			unit.GetDamage(0, null);
		}
	}

	/// <summary>
	/// content is "UnitTypeName,operation". The operation is applied to every listed unit of that
	/// type, including this one.
	/// </summary>
	public void ChangeTypeHp(string content)
	{
		string[] fields = content.Split(new char[]
		{
			','
		});
		UnitType unitType = (UnitType)Enum.Parse(typeof(UnitType), fields[0]);
		string operation = fields[1];
		foreach (KeyValuePair<string, GameUnit> current in SingletonMonoBehaviour<MapManager>.Instance.UnitList)
		{
			GameUnit unit = current.Value;
			if (unit != null && unit.unitType == unitType)
			{
				float value = unit.hp;
				this.ChangeAttributeValue(operation, 0f, unit.UnitData.hp, ref value);
				unit.hp = (int)value;
				unit.GetDamage(0, null);
			}
		}
	}

	/// <summary>
	/// Clamped to 0–999; the random boost from Init is not applied again.
	/// </summary>
	public void ChangeMoveSpeed(string content)
	{
		this.ChangeAttributeValue(content, 0f, 999f, ref this.moveSpeed);
	}

	public void ChangeRotateSpeed(string content)
	{
		this.ChangeAttributeValue(content, 0f, 999f, ref this.rotateSpeed);
	}

	public void ChangeMoveType(string content)
	{
		this.moveType = (UnitMoveType)Enum.Parse(typeof(UnitMoveType), content);
	}

	public void ChangeIsInvulnerable(string content)
	{
		this.isInvulnerable = bool.Parse(content);
	}

	public void ChangeIsShowSight(string content)
	{
		this.isShowSight = bool.Parse(content);
	}

	/// <summary>
	/// The first character picks the operator and the rest is parsed as the operand, so "*1.5"
	/// multiplies and "=20" sets. An unknown operator leaves the value as it is but still clamps
	/// it. Content shorter than two characters returns before clamping. For example, hp 80 with
	/// "+50" and max 100 gives 100.
	/// </summary>
	private void ChangeAttributeValue(string content, float min, float max, ref float attribute)
	{
		if (content.Length < 2)
		{
			return;
		}
		string op = content.Substring(0, 1);
		float operand = float.Parse(content.Substring(1, content.Length - 1));
		if (op == "+")
		{
			attribute += operand;
		}
		else if (op == "-")
		{
			attribute -= operand;
		}
		else if (op == "*")
		{
			attribute *= operand;
		}
		else if (op == "/")
		{
			attribute /= operand;
		}
		else if (op == "=")
		{
			attribute = operand;
		}
		attribute = Mathf.Clamp(attribute, min, max);
	}

	/// <summary>
	/// This and the other three group methods need ComAIUnit to be set, because they call it
	/// without checking.
	/// </summary>
	public void UnitSelfAddTo(string uid)
	{
		this.groupParent = uid;
		this.m_ComAIUnit.CheckBuff(BuffType.GainParent);
	}

	public void UnitSelfRemoveTo(string uid)
	{
		this.groupParent = null;
		this.m_ComAIUnit.CheckBuff(BuffType.LossParent);
	}

	public void UnitOtherAddTo(string uid)
	{
		this.groupChild.Add(uid);
		this.m_ComAIUnit.CheckBuff(BuffType.GainChild);
	}

	/// <summary>
	/// LossChild fires on every call. LossAllChild also fires whenever the list is empty afterward,
	/// even if the uid was not in it.
	/// </summary>
	public void UnitOtherRemoveTo(string uid)
	{
		this.groupChild.Remove(uid);
		this.m_ComAIUnit.CheckBuff(BuffType.LossChild);
		if (this.groupChild.Count == 0)
		{
			this.m_ComAIUnit.CheckBuff(BuffType.LossAllChild);
		}
	}

	private void Update()
	{
		if (this.m_ComAIUnit != null)
		{
			this.m_ComAIUnit.Update();
		}
	}

	/// <summary>
	/// Each rotate call is passed whether the unit currently has no group parent.
	/// </summary>
	public void FixedUpdate()
	{
		if (this.isMove)
		{
			GameUtils.UniformMoveToPosition(base.gameObject, this.movePos, this.moveSpeed);
		}
		if (this.isRotate)
		{
			if (this.targetRotation != Vector3.zero)
			{
				GameUtils.UniformRotateTo(base.gameObject, this.targetRotation, this.rotateSpeed, string.IsNullOrEmpty(this.groupParent));
			}
			else
			{
				GameUtils.UniformLookAtFromY(base.gameObject, this.targetPos, this.rotateSpeed, string.IsNullOrEmpty(this.groupParent));
			}
		}
	}

	/// <summary>
	/// Line movers hide their model right away and are disposed with no delay; all other units wait
	/// 1s.
	/// </summary>
	public void DelayDispose()
	{
		float delay = 1f;
		if (this.moveType == UnitMoveType.Line)
		{
			delay = 0f;
			if (this.model != null)
			{
				this.model.SetActive(false);
			}
		}
		TimeManager.Add(delay, delegate
		{
			this.Dispose();
		}, TimeManager.TimeType.Normal);
	}

	/// <summary>
	/// Pending animation timers are removed so their callbacks cannot run on a destroyed unit.
	/// onReceive is cleared before the network component is disposed, so late messages no longer
	/// reach GetDamageHandler. The component is destroyed, then its GameObject.
	/// </summary>
	public void Dispose()
	{
		this.threatId = 0;
		this.targetTransform = null;
		this.targetPos = Vector3.zero;
		this.targetRotation = Vector3.zero;
		this.isMove = false;
		this.m_MapItem = null;
		this.m_Colliders = null;
		this.m_NormalColliderList.Clear();
		this.m_NormalColliderList = null;
		this.m_SuperColliderList.Clear();
		this.m_SuperColliderList = null;
		this.m_TriggerColliderList.Clear();
		this.m_TriggerColliderList = null;
		this.m_Animation = null;
		if (this.model != null)
		{
			SingletonMonoBehaviour<MapManager>.Instance.UnloadGameObject(this.model);
		}
		this.model = null;
		if (this.m_ComAIUnit != null)
		{
			this.m_ComAIUnit.Dispose();
		}
		this.m_ComAIUnit = null;
		this.m_CurAnimationName = null;
		this.m_CurAnimationType = AnimationType.None;
		this.m_IsLoop = false;
		this.m_IsPlay = false;
		if (this.m_AnimationTriggerTimeId != 0)
		{
			TimeManager.Remove(this.m_AnimationTriggerTimeId);
		}
		this.m_AnimationTriggerTimeId = 0;
		if (this.m_AnimationEndTimeId != 0)
		{
			TimeManager.Remove(this.m_AnimationEndTimeId);
		}
		this.m_AnimationEndTimeId = 0;
		if (this.m_ComNetUnit != null)
		{
			this.m_ComNetUnit.onReceive = null;
			this.m_ComNetUnit.Dispose();
			this.m_ComNetUnit = null;
		}
		UnityEngine.Object.Destroy(this);
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
