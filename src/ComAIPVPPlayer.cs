/*
 * Drives one player in a PVP match from the network side. When the locally controlled player takes
 * damage, it applies the hit and sends the hp to the HUD; on death it also credits the killer and
 * reports both players' state to the server. Server state replies overwrite the controller's hp,
 * kills, deaths and gun. Incoming sync strings carry bullet, animation, squat and transform
 * updates. Transform updates are stored in a SyncData, and SyncHandler eases the transform toward
 * them each time it is called.
 */
using System;
using System.Linq;
using UnityEngine;

public class ComAIPVPPlayer : ComAIUnit
{
	public PVPPlayerController playerController;

	/// <summary>
	/// Latest position and rotation parsed from sync strings; a zero position or identity rotation
	/// counts as nothing received, so SyncHandler leaves that part of the transform alone.
	/// </summary>
	private SyncData m_SyncData = new SyncData();

	public override void Init(GameUnit unit)
	{
		base.Init(unit);
	}

	public override void GetDamage(float value, string fromUid)
	{
		base.GetDamage(value, fromUid);

		// Only the locally controlled player reacts here; the HUD update, death handling and state
		// reports come from the side that owns this player.
		if (playerController.isControl)
		{
			// FPSControlPanel listens to this event to redraw the hp bar and the damage overlay.
			EventManager.TriggerEvent<int, int>("Battle.Player.Head", GameUnit.hp, GameUnit.maxHp);

			if (GameUnit.hp <= 0)
            {
				// fromUid names the shooter; when it resolves to a player, the kill is credited
				// there and that player's state is sent as well.
				PVPPlayerController player = SingletonMonoBehaviour<PVPManager>.Instance.GetPlayerByUid(fromUid);
				if (player != null)
				{
					player.killCount++;
					player.PlayerStateRequest();
				}

				playerController.deathCount++;
				playerController.PlayAnimation(GameUnit.AnimationType.Death, GameUnit.CameraType.FirstPerson_Death);
				playerController.StopSyncHandler();
				playerController.SetGyro(false);

				GameUnit.SetCollider(false);

				EventManager.TriggerEvent<string>("Battle.Unit.Destroy", GameUnit.uid);
			}

			// Runs on every hit, not just on death, so the server receives the new hp each time.
			PlayerStateRequest();
		}
	}

	public override void Update()
	{
		base.Update();
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public void PlayerStateResponse(NetMessage.PVP.Types.PlayerData player)
	{
		playerController.playerData = player;
		playerController.gunId = player.GunId;
		playerController.GameUnit.hp = player.Hp;
		playerController.killCount = player.KillCount;
		playerController.deathCount = player.DeathCount;
		playerController.gunId = player.GunId;
		playerController.curDBGun = CommonData.GetGun(playerController.gunId);

		if (!string.IsNullOrEmpty(playerController.curDBGun.weaponModel))
		{
			playerController.SetWeapon(playerController.curDBGun.weaponModel);
		}
		// Mirrors the local death path in GetDamage by turning off collision for a player the
		// server reports at zero hp or below.
		if (player.Hp <= 0)
		{
			GameUnit.SetCollider(false);
		}
	}

	public void PlayerSyncResponse(string value)
	{
		if (value == null)
		{
			return;
		}

		// Single commands are '&'-separated, for example bullet&gunId&position&rotation,
		// animation&name or squat&true; each branch checks the field count before indexing.
		string[] contents = value.Split('&');
		if (contents[0] == "bullet" && contents.Length >= 4)
        {
			int gunId;
			if (int.TryParse(contents[1], out gunId))
			{
				Vector3 position = GameUtils.GetVector3FromString(contents[2]);
				Quaternion rotation = GameUtils.GetQuaternionFromString(contents[3]);
				EventManager.TriggerEvent<string, int, object[]>("Battle.Bullet.Trigger", playerController.GameUnit.uid, 
					gunId, 
					new object[]
					{
						"BI.Position", position,
	                    "BI.Rotation", rotation
					});
			}
        }
		if (contents[0] == "animation" && contents.Length >= 2)
        {
			GameUnit.PlayAnimation(contents[1]);
        }
		if (contents[0] == "squat" && contents.Length >= 2)
        {
			bool squat;
			if (bool.TryParse(contents[1], out squat))
			{
				playerController.Squat(squat);
			}
        }

        // Transform updates use ';'-separated key&value pairs such as position&...;rotation&...,
        // which SyncData.Format parses field by field; a field that is absent keeps its old value.
        if (value.Contains("position") && value.Contains("rotation")) {
			m_SyncData.Format(value);
        }
    }

	public void PlayerStateRequest()
	{
		NetMessage.PVP.Types.PlayerStateRequest request = new NetMessage.PVP.Types.PlayerStateRequest();
		// The stored player data is the payload; its gun, transform, hp and counters are
		// overwritten from the live controller before sending.
		request.PlayerData = playerController.playerData;

		request.PlayerData.GunId = playerController.gunId;
		request.PlayerData.Transform.Position = GameUtils.Vector3ToNetVector3(playerController.gameObject.transform.position);
		request.PlayerData.Transform.Rotation = GameUtils.QuaternionToNetQuaternion(playerController.Node.transform.rotation);
		request.PlayerData.Hp = GameUnit.hp;
		request.PlayerData.KillCount = playerController.killCount;
		request.PlayerData.DeathCount = playerController.deathCount;

		SingletonMonoBehaviour<NetManager>.Instance.SendOnceToServer(request);
	}

	public void PlayerSyncRequest(string value)
    {
		NetMessage.PVP.Types.PlayerSyncRequest request = new NetMessage.PVP.Types.PlayerSyncRequest();
		// Sync messages are keyed by the session id from the player's user data.
		request.Key = playerController.playerData.UserData.SessionId;
		request.Value = value;

		SingletonMonoBehaviour<NetManager>.Instance.SendOnceToServer(request);
	}

	public void SyncHandler()
    {
		if (m_SyncData != null)
        {
			if (m_SyncData.localPosition != Vector3.zero)
			{
				// Moves part of the way on each call with factor fixedDeltaTime times moveSpeed,
				// for example 0.02 × 5 = 0.1, so the gap shrinks by a tenth per call instead of
				// snapping.
				playerController.gameObject.transform.localPosition = Vector3.Lerp(
					playerController.gameObject.transform.localPosition,
					m_SyncData.localPosition,
					Time.fixedDeltaTime * GameUnit.moveSpeed);
            }

			if (m_SyncData.localRotation != Quaternion.Euler(Vector3.zero))
			{
                playerController.Node.gameObject.transform.localRotation = Quaternion.Lerp(
                    playerController.Node.gameObject.transform.localRotation,
                    m_SyncData.localRotation,
                    Time.fixedDeltaTime * GameUnit.rotateSpeed);
            }
        }
    }

	private class SyncData
    {
		public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.Euler(Vector3.zero);

		public SyncData()
        {

        }

		public SyncData(string content)
        {
			Format(content);
        }

		public void Format(string content)
        {
			// Pairs without a value are skipped and unknown keys are ignored.
			string[] values = content.Split(';');
			foreach(string value in values)
            {
				string[] contents = value.Split('&');
				if (contents.Length < 2)
				{
					continue;
				}
				switch(contents[0])
                {
					case "position":
						localPosition = GameUtils.GetVector3FromString(contents[1]);
						break;
					case "rotation":
						localRotation = GameUtils.GetQuaternionFromString(contents[1]);
						break;
                }
            }
        }
    }
}
