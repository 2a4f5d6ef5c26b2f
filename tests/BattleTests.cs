/*
 * Drives MapManager, BulletManager and GameUnit without the battle's windows through TestMap.
 * TestMap loads bundles, makes any missing scene roots, injects map XML and camp type by
 * reflection and wires the unit-death and game-over events. Each test makes units with
 * TestMap.Create and acts on them by damage, events or fields. It then advances time with
 * TestEngine.Frames and checks hp, sequence and node indices, positions or the victory flag.
 * AddGun adds a gun row per type to DBManager's list only once, so later calls reuse it. Each
 * TestMap is used in a using block so that Dispose tears the map down before the next case.
 */
using System;
using System.Reflection;
using DB;
using GameEditor;
using UnityEngine;
using Xunit;

public class BattleTests
{
    /// <summary>
    /// A map in MapManager without the battle's views: the scene roots it uses, the map data and
    /// camp type and the death listener that MapManager.Init sets from the map XML, and units made
    /// by CreateMonsterUnit from items as InitMap hands them on.
    /// </summary>
    class TestMap : IDisposable
    {
        public MapManager map;
        /// <summary>
        /// Null while the map goes on; set to the win flag when Battle.GameOver fires.
        /// </summary>
        public bool? victory;
        /// <summary>
        /// Kept so that Dispose removes the same delegate it added.
        /// </summary>
        private Action<bool> m_OnGameOver;

        public TestMap(string endConditions = "", MapCampType campType = MapCampType.None)
        {
            TestEngine.LoadBundles();
            CommonData.CurLevel = 1;
            SceneManager scene = FrameworkManager<SceneManager>.Instance;
            // The roots are made only when cacheRoot is unset, so the first TestMap creates them
            // and later ones reuse them.
            if (scene.cacheRoot == null)
            {
                scene.cacheRoot = new GameObject("@Cache");
                scene.effectRoot = new GameObject("@Effect");
                scene.monsterRoot = new GameObject("@Monster");
                scene.sceneCamera = new GameObject("@MainCamera").AddComponent<Camera>();
            }
            SingletonMonoBehaviour<BulletManager>.Instance.Init();

            map = MapManager.Instance;
            // The map XML is just a data element carrying mapCampType and any endCondition
            // elements; for example, campType None with no conditions gives <data
            // mapCampType="None"></data>.
            MapXmlData data = GameUtils.DeSerializeString<MapXmlData>(string.Format("<data mapCampType=\"{0}\">{1}</data>", campType, endConditions));
            // m_MapXmlData is set on this map instance, but m_MapCampType is static, hence the
            // null target; every new TestMap overwrites the camp type left by the one before.
            typeof(MapManager).GetField("m_MapXmlData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(map, data);
            typeof(MapManager).GetField("m_MapCampType", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, campType);
            // OnDeathHandler is private, so it is bound to this map by reflection and hooked to
            // Battle.Unit.Destroy, which feeds kills into the end conditions.
            MethodInfo onDeath = typeof(MapManager).GetMethod("OnDeathHandler", BindingFlags.NonPublic | BindingFlags.Instance);
            EventManager.AddEventListener("Battle.Unit.Destroy", (Action<string>)onDeath.CreateDelegate(typeof(Action<string>), map));
            m_OnGameOver = (win) => victory = win;
            EventManager.AddEventListener("Battle.GameOver", m_OnGameOver);
        }

        /// <summary>
        /// A zombie standing still on a Line move at x,0,z; its sequence is given as node XML.
        /// </summary>
        public GameUnit Create(int id, float x, float z, Action<UnitXmlData> change = null, string sequence = "<actionSequence sequenceType=\"ForceOnce\"><node type=\"WaitForSeconds\" value=\"100\"/></actionSequence>", string ex = "")
        {
            // The template id is zombie followed by the id, so id 10 gives zombie10; the item
            // places one unit at x,0,z with the given sequence and extra XML.
            MapXmlItem item = GameUtils.DeSerializeString<MapXmlItem>(string.Format(
                "<MapXmlItem id=\"{0}\" templateId=\"zombie{0}\"><transform position=\"{1},0,{2}\" rotation=\"0,0,0\" scale=\"1,1,1\"/>{3}{4}<refresh createNumber=\"1\"/></MapXmlItem>",
                id, x, z, sequence, ex));
            UnitXmlData data = CommonData.GetUnitTemplate("zombie");
            data.moveType = UnitMoveType.Line;
            // Line movement with no attack, unless change sets another type, as the attacker and
            // hunter tests do.
            data.attackType = UnitAttackType.Not;
            if (change != null)
            {
                change(data);
            }
            // CreateMonsterUnit is given only the id, so the item and the data under its template
            // id are put in place first.
            map.m_MapItemList[id] = item;
            map.m_UnitDataList[item.templateId] = data;
            map.CreateMonsterUnit(id);
            // The last value enumerated from UnitList is returned as the new unit; the result
            // stays null if UnitList is empty.
            GameUnit unit = null;
            foreach (GameUnit last in map.UnitList.Values)
            {
                unit = last;
            }
            return unit;
        }

        /// <summary>
        /// The game-over listener goes first, and then the frames let destroyed objects disappear
        /// before the next map is built.
        /// </summary>
        public void Dispose()
        {
            EventManager.RemoveEventListener("Battle.GameOver", m_OnGameOver);
            map.Dispose();
            map.Destroy();
            TestEngine.Frames(0.05f);
        }
    }

    /// <summary>
    /// Gun ids are 9000 plus the type, so type 4 gives 9004; the row is added only when that id is
    /// missing, so the first call's speed, gravity and radius stay for that type.
    /// </summary>
    static int AddGun(int type, float speed, float gravity, float radius)
    {
        int id = 9000 + type;
        if (CommonData.GetGun(id) == null)
        {
            DBManager.GetDataList<DBGun>().Add(new DBGun
            {
                id = id, type = type, damage = 5, speed = speed, gravity = gravity, duration = 3,
                triggerRadius = radius, successionNumber = 1, onceNumber = 1, bulletModel = "bullet_1", holeModel = "hole_1"
            });
        }
        return id;
    }

    [Fact]
    public void ABulletOfEachFlightKindHitsForAttackTimesDamageAndKillsAtZero()
    {
        using (TestMap test = new TestMap())
        {
            GameUnit shooter = test.Create(1, 0, 0);
            int fx = 0;
            // Counts Battle.Bullet.Fx.Trigger events, and one is expected per hit.
            Action<int, Vector3, Vector3> onFx = (gid, pos, dir) => fx++;
            EventManager.AddEventListener("Battle.Bullet.Fx.Trigger", onFx);
            // Straight, thrown, aimed at the target, lobbed at it, bursting and homing.
            var kinds = new[]
            {
                new { gun = AddGun(1, 20, 0, 0), aim = (object)Quaternion.Euler(0, 90, 0) },
                new { gun = AddGun(2, 20, 9.8f, 0), aim = (object)Quaternion.Euler(-7, 90, 0) },
                new { gun = AddGun(3, 20, 0, 0), aim = (object)null },
                new { gun = AddGun(4, 10, 9.8f, 0), aim = (object)null },
                new { gun = AddGun(5, 0, 0, 2), aim = (object)null },
                new { gun = AddGun(6, 15, 0, 0), aim = (object)null },
            };
            // Each kind gets a fresh target 10 units east of the shooter, which has to fall from
            // 100 hp in exactly two shots.
            for (int i = 0; i < kinds.Length; i++)
            {
                GameUnit target = test.Create(10 + i, 10, 0);
                Assert.Equal(100, target.hp);
                for (int shot = 1; shot <= 2; shot++)
                {
                    // Shots with a rotation start at (0,1,0); a yaw of 90 points along +x at the
                    // target, and the thrown kind adds a 7 degree upward pitch against gravity.
                    if (kinds[i].aim != null)
                    {
                        EventManager.TriggerEvent("Battle.Bullet.Trigger", shooter.uid, kinds[i].gun, new object[] { "BI.Position", new Vector3(0, 1, 0), "BI.Rotation", kinds[i].aim });
                    }
                    else if (i == 4)
                    {
                        // The bursting gun has speed 0 and trigger radius 2, so it is set off at
                        // (9,1,1), about 1.7 from the target at (10,0,0).
                        EventManager.TriggerEvent("Battle.Bullet.Trigger", shooter.uid, kinds[i].gun, new object[] { "BI.Position", new Vector3(9, 1, 1) });
                    }
                    else
                    {
                        // A monster's own shot: from its bullet point at its threat.
                        shooter.threatId = target.id;
                        EventManager.TriggerEvent("Battle.Bullet.Trigger", shooter.uid, kinds[i].gun);
                        shooter.threatId = 0;
                    }
                    TestEngine.Frames(0.5f);
                    if (i == 3)
                    {
                        // Half way, the lob is at its top: 9.8 * 1 s * 1 s / 8 above the line.
                        Assert.InRange(FrameworkManager<SceneManager>.Instance.effectRoot.transform.Find("bullet_1").position.y, 2.1f, 2.3f);
                    }
                    // The hole model of a hit stays 1 s and would stop the next shot.
                    TestEngine.Frames(1f);
                    // Attack 10 times damage 5.
                    Assert.Equal(100 - 50 * shot, target.hp);
                    // fx counts hits across all kinds; for example, the first shot of kind 2 makes
                    // it 2 * 2 + 1 = 5.
                    Assert.Equal(2 * i + shot, fx);
                }
                Assert.False(target.IsLive());
                // Its death animation's trigger takes it out of the map.
                TestEngine.Frames(1f);
                Assert.Null(test.map.GetUnitByUid(target.uid));
            }
            // None of the six kinds, including the burst and the homing shot, may hurt the
            // shooter.
            Assert.Equal(100, shooter.hp);
            EventManager.RemoveEventListener("Battle.Bullet.Fx.Trigger", onFx);
        }
    }

    [Fact]
    public void TheMapEndsOnTheDeathThatMeetsEveryEndCondition()
    {
        // Kills of ids 10, 20, 20, 10; null where the map goes on after that kill.
        var cases = new[]
        {
            new { conditions = "<endCondition conditionType=\"KillCount\" value=\"3\"/>", end = 3 },
            new { conditions = "<endCondition conditionType=\"KillId\" value=\"20\"/>", end = 2 },
            new { conditions = "<endCondition conditionType=\"KillIdAndCount\" value=\"20,2\"/>", end = 3 },
            // The count passes 1 before id 20 dies, and still counts when it does.
            new { conditions = "<endCondition conditionType=\"KillCount\" value=\"1\"/><endCondition conditionType=\"KillId\" value=\"20\"/>", end = 2 },
            new { conditions = "<endCondition conditionType=\"KillIdAndCount\" value=\"10,2\"/><endCondition conditionType=\"KillId\" value=\"20\"/>", end = 4 },
            // Two counted ids: each death counts once.
            new { conditions = "<endCondition conditionType=\"KillIdAndCount\" value=\"10,1\"/><endCondition conditionType=\"KillIdAndCount\" value=\"20,2\"/>", end = 3 },
            new { conditions = "<endCondition conditionType=\"KillCount\" value=\"3\"/><endCondition conditionType=\"KillCount\" value=\"4\"/>", end = 4 },
        };
        // In every case, units with ids 10, 20, 20 and 10 die in that order, and each kill gets
        // 1.2 s for its death to reach the map.
        foreach (var c in cases)
        {
            using (TestMap test = new TestMap(c.conditions))
            {
                GameUnit[] units = { test.Create(10, 0, 5), test.Create(20, 5, 5), test.Create(20, 0, 10), test.Create(10, 5, 10) };
                for (int i = 0; i < units.Length; i++)
                {
                    // Damage equal to the current hp kills the unit, credited to the attacker
                    // "player".
                    units[i].GetDamage(units[i].hp, "player");
                    TestEngine.Frames(1.2f);
                    // Victory stays null until kill number end and is then true; for example, with
                    // KillIdAndCount 20,2 the deaths of 10, 20 and 20 give null, null and true.
                    Assert.Equal(i + 1 >= c.end ? true : (bool?)null, test.victory);
                    // The loop stops at the first result, so no kill after the end is checked.
                    if (test.victory != null)
                    {
                        break;
                    }
                }
            }
        }
    }

    [Fact]
    public void AResetMapCountsItsKillsFromZero()
    {
        using (TestMap test = new TestMap("<endCondition conditionType=\"KillCount\" value=\"2\"/>"))
        {
            GameUnit first = test.Create(10, 0, 5);
            first.GetDamage(first.hp, "player");
            TestEngine.Frames(1.2f);
            // After Reset, one kill before it and one after must not add up to the KillCount of 2.
            test.map.Reset();
            // The FPSWindow instance is destroyed so that no window remains.
            UnityEngine.Object.Destroy(BaseWindow<FPSWindow>.Instance.gameObject);
            GameUnit again = test.Create(10, 0, 5);
            again.GetDamage(again.hp, "player");
            TestEngine.Frames(1.2f);
            Assert.Null(test.victory);
        }
    }

    [Fact]
    public void DamageFollowsTheCampRulesOfTheMap()
    {
        // Each camp rule runs on a fresh map with two units of camp One, one of camp Two and one
        // invulnerable unit, all hit for 10 by the first unit.
        foreach (MapCampType campType in new[] { MapCampType.None, MapCampType.PVE, MapCampType.Team, MapCampType.All })
        {
            using (TestMap test = new TestMap("", campType))
            {
                GameUnit one = test.Create(1, 0, 0, (data) => data.campType = CampType.One);
                GameUnit mate = test.Create(2, 0, 5, (data) => data.campType = CampType.One);
                GameUnit other = test.Create(3, 0, 10, (data) => data.campType = CampType.Two);
                GameUnit armoured = test.Create(4, 0, 15, (data) => data.isInvulnerable = true);

                mate.GetDamage(10, one.uid);
                other.GetDamage(10, one.uid);
                armoured.GetDamage(10, one.uid);
                // An attacker that is no unit of the map is never filtered.
                one.GetDamage(10, "gone");

                // Damage within one camp is blocked under Team and All; under None or PVE the mate
                // drops to 90.
                Assert.Equal(campType == MapCampType.Team || campType == MapCampType.All ? 100 : 90, mate.hp);
                // Damage across camps is blocked only under All.
                Assert.Equal(campType == MapCampType.All ? 100 : 90, other.hp);
                Assert.Equal(100, armoured.hp);
                // The unknown attacker "gone" takes the first unit from 100 to 90 under every
                // rule.
                Assert.Equal(90, one.hp);
            }
        }
    }

    [Fact]
    public void MonsterSequencesJumpByTheirNodesAndBuffs()
    {
        using (TestMap test = new TestMap())
        {
            // Main: a once buff to sequence 1 node 1 at hp <= 50, a buff to node 3 when a child
            // joins, then wait for damage, then wait. Sequence 1 loops nodes 1 and 2 by a jump.
            GameUnit unit = test.Create(1, 0, 0, null,
                "<actionSequence sequenceType=\"ForceOnce\">" +
                "<node type=\"BuffJumpSequenceNodeToIf\" value=\"Once,Hp,&lt;=,50,1,1\"/><node type=\"BuffJumpNodeToIf\" value=\"GainChild,3\"/>" +
                "<node type=\"WaitForGetDamage\"/><node type=\"WaitForSeconds\" value=\"100\"/></actionSequence>",
                "<actionSequenceEx sequenceType=\"ForceOnce\">" +
                "<node type=\"Log\" value=\"skipped\"/><node type=\"WaitForSeconds\" value=\"0.5\"/>" +
                "<node type=\"JumpNodeTo\" value=\"1\"/><node type=\"WaitForSeconds\" value=\"100\"/></actionSequenceEx>");
            // The second unit is not yet this unit's child, so the GainChild buff has not fired
            // and the unit waits on node 2, WaitForGetDamage.
            GameUnit child = test.Create(2, 0, 5);
            Assert.Equal(2, unit.nodeIndex);

            // Damage ends node 2, and at 90 hp the Hp <= 50 buff does not fire, so the unit moves
            // to node 3.
            unit.GetDamage(10, "player");
            Assert.Equal(3, unit.nodeIndex);
            // 45 more damage leaves 45 hp, which meets Hp <= 50, so the once buff jumps to
            // sequence 1, node 1, skipping the Log node at index 0.
            unit.GetDamage(45, "player");
            Assert.Equal(1, unit.sequenceIndex);
            Assert.Equal(1, unit.nodeIndex);
            // The once buff does not jump again, and after node 1's wait the jump goes back to it.
            unit.GetDamage(5, "player");
            TestEngine.Frames(0.7f);
            Assert.Equal(1, unit.nodeIndex);

            // Making the second unit a child of id 1 fires GainChild, which jumps to node 3 of the
            // current sequence 1, not of the main sequence.
            test.map.UnitSelfAddTo(child.uid, "1");
            Assert.Equal(3, unit.nodeIndex);
            Assert.Equal(1, unit.sequenceIndex);

            // A Loop sequence stops on damage.
            GameUnit looping = test.Create(3, 0, 10, null, "<actionSequence sequenceType=\"Loop\"><node type=\"WaitForSeconds\" value=\"100\"/></actionSequence>");
            Assert.True(looping.isSequence);
            // Unlike the ForceOnce unit above, which goes on through its nodes after damage, a
            // Loop sequence ends and clears isSequence.
            looping.GetDamage(10, "player");
            Assert.False(looping.isSequence);
        }
    }

    [Fact]
    public void AMonsterTurnsWhereItStandsAndLetsADeadOrGoneTargetGo()
    {
        using (TestMap test = new TestMap())
        {
            GameUnit turner = test.Create(1, 0, 0, null, "<actionSequence sequenceType=\"ForceOnce\"><node type=\"Rotation\" value=\"0,90,0\"/><node type=\"WaitForSeconds\" value=\"100\"/></actionSequence>");
            // A dead target still on the map, with no other threat listed.
            GameUnit dead = test.Create(2, 10, 1.5f);
            dead.hp = 0;
            GameUnit attacker = test.Create(3, 10, 0, (data) => data.attackType = UnitAttackType.Active);
            attacker.isSequence = false;
            attacker.threatList.Clear();
            attacker.threatId = dead.id;
            // Sent to attack a unit that has left the map, then given one further off.
            GameUnit far = test.Create(4, 20, 10);
            GameUnit hunter = test.Create(5, 20, 0, (data) => data.attackType = UnitAttackType.Active);
            hunter.isSequence = false;
            // The hunter enters Attack while its threat names an id that no unit on the map has,
            // and only then gets far's id.
            hunter.threatId = 99;
            (hunter.ComAIUnit as ComAIMonster).ChangeState(FSM.FSMAIMonster.MonsterState.Attack);
            hunter.threatId = far.id;

            TestEngine.Frames(3f);
            // The Rotation node turns the unit to a yaw of 90, within one degree, without moving
            // it off the origin.
            Assert.Equal(Vector3.zero, turner.transform.position);
            Assert.InRange(turner.transform.eulerAngles.y, 89f, 91f);
            // The dead threat is let go, leaving threatId at 0.
            Assert.Equal(0, attacker.threatId);
            // A z above 1 after 3 s shows that the hunter left z 0 toward far at z 10.
            Assert.True(hunter.transform.position.z > 1);
        }
    }

    [Fact]
    public void ARangeNodeSkipsTheEntryThatADeadUnitLeaves()
    {
        using (TestMap test = new TestMap())
        {
            GameUnit dead = test.Create(1, 30, 30);
            // The unit is killed and given 1.2 s, so it is out of the map before the waiter
            // starts.
            dead.GetDamage(dead.hp, "player");
            TestEngine.Frames(1.2f);
            GameUnit player = test.Create(2, 0, 2);
            player.unitType = UnitType.Player;
            GameUnit waiter = test.Create(3, 0, 0, null, "<actionSequence sequenceType=\"ForceOnce\"><node type=\"WaitRangeTriggerIn\" value=\"5\"/><node type=\"Rotation\" value=\"0,90,0\"/><node type=\"WaitForSeconds\" value=\"100\"/></actionSequence>");
            TestEngine.Frames(3f);
            // The Player unit stands 2 from the waiter, inside range 5, so the range node passes
            // and the following Rotation turns the waiter to 90.
            Assert.InRange(waiter.transform.eulerAngles.y, 89f, 91f);
        }
    }

    [Fact]
    public void ABurstOfAShooterThatLeftStopsAClearUnloadsBulletsAndACachedEffectShows()
    {
        using (TestMap test = new TestMap())
        {
            GameUnit player = test.Create(1, 0, 0);
            player.unitType = UnitType.Player;
            // m_MainPlayerUnit is private, so the main player is set by reflection.
            typeof(MapManager).GetField("m_MainPlayerUnit", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(test.map, player);
            // Gun 9100 fires a burst of three shots 0.1 s apart; like AddGun, the row is added
            // only when missing.
            if (CommonData.GetGun(9100) == null)
            {
                DBManager.GetDataList<DBGun>().Add(new DBGun
                {
                    id = 9100, type = 1, damage = 5, speed = 20, duration = 3, successionNumber = 3, successionInterval = 0.1f,
                    onceNumber = 1, bulletModel = "bullet_1", holeModel = "hole_1"
                });
            }
            EventManager.TriggerEvent("Battle.Bullet.Trigger", player.uid, 9100, new object[] { "BI.Position", new Vector3(0, 1, 0), "BI.Rotation", Quaternion.identity });
            // The shooter leaves the map before the burst's later shots; the other timers go on.
            test.map.UnitList[player.uid] = null;
            int later = 0;
            // This separate 0.3 s timer must still fire once within 0.5 s while the burst's timers
            // run against a missing shooter.
            TimeManager.Add(0.3f, () => later++);
            TestEngine.Frames(0.5f);
            Assert.Equal(1, later);

            // At speed 20 with a 3 s duration, the first bullet is still live at 0.5 s.
            GameObject bullet = FrameworkManager<SceneManager>.Instance.effectRoot.transform.Find("bullet_1").gameObject;
            Assert.True(bullet.activeSelf);
            // ClearHandler unloads live bullets, and one short frame step later the bullet object
            // is inactive.
            SingletonMonoBehaviour<BulletManager>.Instance.ClearHandler();
            TestEngine.Frames(0.05f);
            Assert.False(bullet.activeSelf);

            // A hole unloaded and then requested again must come back active.
            GameObject hole = test.map.CreateFx("hole_1", null, Vector3.zero);
            test.map.UnloadGameObject(hole);
            hole = test.map.CreateFx("hole_1", null, Vector3.zero);
            Assert.True(hole.activeSelf);
            test.map.UnloadGameObject(hole);
            // Its UnitList entry was set to null earlier, so the player's object is destroyed
            // directly.
            UnityEngine.Object.Destroy(player.gameObject);
        }
    }
}
