/*
 * Runs xUnit checks on the game framework's static services (timers, events, CSV tables, player
 * and map data, LZMA packing, vector strings, look-at turning, saving, CSV rows) inside a
 * simulated engine whose clock only moves when TestEngine.Frames is called. The timer, event and
 * data managers are static and keep their state from test to test, so the assembly runs its tests
 * one at a time. Tests that read tables first load the bundles through TestEngine.LoadBundles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DB;
using GameEditor;
using ReadWriteCsv;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FrameworkTests
{
    /// <summary>
    /// Traced at 0.1 s steps: the 0.5 s timer fires only between 0.4 and 0.7; the three repeats
    /// land at 0.2, 0.4 and 0.6; the delayed timer's first call comes at 1.0 and its two ticks at
    /// 1.2 and 1.4. The endless timer (count -1) removes itself on its second call, so removed
    /// stays at 2.
    /// </summary>
    [Fact]
    public void TimersFireOnceRepeatDelayAndStopWhenRemovedInTheirCallback()
    {
        TestEngine.Frames(0.1f);
        int once = 0, repeated = 0, delayed = 0, removed = 0;
        TimeManager.Add(0.5f, () => once++);
        TimeManager.Add(0.2f, 3, () => repeated++);
        TimeManager.Add(1f, 0.2f, 2, () => delayed++);
        // id is declared before Add so the lambda can capture it; it reads the returned id when it
        // runs, not when it is built.
        int id = 0;
        id = TimeManager.Add(0.1f, -1, () =>
        {
            if (++removed == 2)
            {
                TimeManager.Remove(id);
            }
        });

        TestEngine.Frames(0.4f);
        Assert.Equal(0, once);
        TestEngine.Frames(0.3f);
        Assert.Equal(1, once);
        Assert.Equal(3, repeated);
        Assert.Equal(0, delayed);
        TestEngine.Frames(0.4f);
        // The end of the delay is a call of its own; the two ticks follow.
        Assert.Equal(1, delayed);
        TestEngine.Frames(1f);
        Assert.Equal(1, once);
        Assert.Equal(3, repeated);
        Assert.Equal(3, delayed);
        Assert.Equal(2, removed);
    }

    /// <summary>
    /// Half a second holds many 0.01 s periods, but the count caps the calls at 3.
    /// </summary>
    [Fact]
    public void ACountedTimerFasterThanTheFixedStepFiresItsCountOnly()
    {
        int fired = 0;
        TimeManager.Add(0.01f, 3, () => fired++);
        TestEngine.Frames(0.5f);
        Assert.Equal(3, fired);
    }

    /// <summary>
    /// Removing listeners during dispatch stops the ones not yet called (second) but not the rest
    /// (third). A trigger with no listeners and no arguments must not throw.
    /// </summary>
    [Fact]
    public void EventsReachTheirListenersEvenWhenOneIsRemovedDuringDispatch()
    {
        var calls = new List<string>();
        Action<int> second = n => calls.Add("second" + n);
        Action<int> first = null;
        first = n =>
        {
            calls.Add("first" + n);
            EventManager.RemoveEventListener("Test.Mode", first);
            EventManager.RemoveEventListener("Test.Mode", second);
        };
        Action<int> third = n => calls.Add("third" + n);
        EventManager.AddEventListener("Test.Mode", first);
        EventManager.AddEventListener("Test.Mode", second);
        EventManager.AddEventListener("Test.Mode", third);

        EventManager.TriggerEvent("Test.Mode", 1);
        EventManager.TriggerEvent("Test.Mode", 2);
        EventManager.TriggerEvent("Test.Nobody");

        Assert.Equal(new[] { "first1", "third1", "third2" }, calls);
        // EventManager is static, so the last listener is removed here to keep other tests clean.
        EventManager.RemoveEventListener("Test.Mode", third);
    }

    [Fact]
    public void ATriggerWithFewerArgumentsReachesTheListenerWithTheRestDefault()
    {
        // The monsters fire "Battle.Bullet.Trigger" with (uid, gun); BulletManager listens with (uid, gun, objs).
        object[] got = null;
        Action<string, int, object[]> handler = (uid, gun, objs) => got = new object[] { uid, gun, objs };
        EventManager.AddEventListener("Test.Bullet", handler);

        // Two arguments reach a three-parameter listener; the missing objs comes in as null.
        EventManager.TriggerEvent("Test.Bullet", "u1", 200);
        Assert.Equal(new object[] { "u1", 200, null }, got);
        EventManager.RemoveEventListener("Test.Bullet", handler);
    }

    /// <summary>
    /// Rows come out in CSV order, and a second GetDataList call returns the same cached list.
    /// Unknown keys give null instead of throwing.
    /// </summary>
    [Fact]
    public void TablesAreReadFromTheCsvBundleInFileOrder()
    {
        TestEngine.LoadBundles();

        List<DBMap> maps = DBManager.GetDataList<DBMap>();
        Assert.Equal(new[] { 1, 2, 3 }, maps.Take(3).Select(o => o.id));
        Assert.Equal("1-2", maps[1].name);
        Assert.Equal(2, maps[1].level);
        Assert.Equal(0, maps[2].open);
        Assert.Null(maps[0].other);
        Assert.Same(maps, DBManager.GetDataList<DBMap>());

        // A quoted cell keeps its commas.
        Assert.Equal("3,5,7", CommonData.GetParam("mainmenu_roundlist"));
        Assert.Null(CommonData.GetParam("no_such_param"));
        Assert.Equal(5f, CommonData.GetGun(200).clipTime);
        Assert.Null(CommonData.GetGun(999));
    }

    /// <summary>
    /// SetLevelStar keeps the highest stars given (2, then 1, leaves 2), and SetPlayerName writes
    /// PlayerInfo.xml to the persistent path, which holds the default "1,0" level too.
    /// </summary>
    [Fact]
    public void PlayerConfigKeepsTheBestStarsAndSavesANewName()
    {
        string path = Path.Combine(TestEngine.PersistentPath, "PlayerInfo.xml");

        Assert.Equal(0, CommonData.GetLevelStar(7));
        CommonData.SetLevelStar(7, 2);
        CommonData.SetLevelStar(7, 1);
        Assert.Equal(2, CommonData.GetLevelStar(7));
        CommonData.SetLevelStar(7, 3);
        Assert.Equal(3, CommonData.GetLevelStar(7));

        CommonData.SetPlayerName("Neo");
        PlayerXmlData saved = GameUtils.DeSerialize<PlayerXmlData>(path);
        Assert.Equal("Neo", saved.name);
        Assert.Contains("7,3", saved.levels);
        Assert.Contains("1,0", saved.levels);
    }

    /// <summary>
    /// GetMapXml also sets curMapXml. GetUnitTemplate hands out a new object on each call, so
    /// callers may change it, and returns null for an unknown id.
    /// </summary>
    [Fact]
    public void MapXmlAndUnitTemplatesAreReadThroughCommonData()
    {
        TestEngine.LoadBundles();

        MapXmlData map = CommonData.GetMapXml("1");
        Assert.Same(map, CommonData.curMapXml);
        Assert.Equal("Map1", map.map);
        Assert.Equal(NetType.Offline, map.netType);
        Assert.Equal(new[] { 1, 2 }, map.guns);
        Assert.Equal(UnitConditionType.KillCount, map.endConditions[0].conditionType);
        MapXmlItem zombie = map.items[1];
        Assert.Equal(UnitSequenceType.Loop, zombie.actionSequence.sequenceType);
        Assert.Equal(UnitNodeType.WaitForSeconds, zombie.actionSequence.nodes[0].type);
        Assert.Equal(2, zombie.refresh.refreshCount);

        UnitXmlData unit = CommonData.GetUnitTemplate(zombie.templateId);
        Assert.Equal(UnitType.Monster, unit.unitType);
        Assert.Equal(CampType.Two, unit.campType);
        Assert.Equal(1f, unit.scale);
        Assert.Equal(100, unit.hp);
        Assert.NotSame(unit, CommonData.GetUnitTemplate(zombie.templateId));
        Assert.Equal(UnitType.Player, CommonData.GetUnitTemplate("player").unitType);
        Assert.Null(CommonData.GetUnitTemplate("nobody"));
    }

    [Fact]
    public void LzmaRoundTripKeepsTheFileAndItsCrc()
    {
        string dir = Path.Combine(TestEngine.PersistentPath, "lzma");
        Directory.CreateDirectory(dir);
        string plain = Path.Combine(dir, "plain"), packed = Path.Combine(dir, "packed"), back = Path.Combine(dir, "back");
        File.WriteAllText(plain, "123456789");
        // 0xCBF43926 is the standard CRC-32 check value for the ASCII string "123456789".
        Assert.Equal(0xCBF43926u, Utils.CalcCRC(plain));

        byte[] data = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Range(0, 2000).Select(i => "<item index=\"" + i + "\"/>")));
        File.WriteAllBytes(plain, data);
        Utils.CompressFileLZMA(plain, packed);
        // The repeated XML text must shrink to under a quarter of its size.
        Assert.True(new FileInfo(packed).Length < data.Length / 4);
        // In the LZMA header, the 5 property bytes come first, followed by the uncompressed length
        // as a 64-bit integer.
        Assert.Equal(data.Length, BitConverter.ToInt64(File.ReadAllBytes(packed), 5));
        Utils.DecompressFileLZMA(packed, back);

        Assert.Equal(data, File.ReadAllBytes(back));
        Assert.Equal(Utils.CalcCRC(plain), Utils.CalcCRC(back));
    }

    /// <summary>
    /// A four-digit component and a negative one must survive formatting and parsing unchanged.
    /// </summary>
    [Fact]
    public void AVectorOfAThousandOrMoreReadsBackFromItsString()
    {
        Vector3 vec = new Vector3(1234.5f, -2000f, 3f);
        Assert.Equal(vec, GameUtils.GetVector3FromString(GameUtils.GetStringFromVector3(vec)));
    }

    /// <summary>
    /// The parent is turned 90 degrees, so the child has to cancel that turn in its world rotation.
    /// The large speed finishes the turn in one call, which leaves the child facing world forward
    /// toward (0, 0, 10).
    /// </summary>
    [Fact]
    public void UniformLookAtTurnsAChildOfATurnedParentToTheTarget()
    {
        TestEngine.Frames(0.1f);
        GameObject parent = new GameObject("Turned");
        parent.transform.rotation = Quaternion.Euler(0, 90, 0);
        GameObject child = new GameObject("Looker");
        child.transform.SetParent(parent.transform, false);

        GameUtils.UniformLookAt(child, new Vector3(0, 0, 10), 100000f);
        Assert.True(Vector3.Distance(Vector3.forward, child.transform.forward) < 0.01f);
        UnityEngine.Object.Destroy(parent);
    }

    /// <summary>
    /// Saving into a folder that does not exist throws nothing; it prints an "Error:" line naming
    /// the path.
    /// </summary>
    [Fact]
    public void AFailedSaveIsReportedAsAnError()
    {
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        GameUtils.Serialize(new PlayerXmlData(), Path.Combine(TestEngine.PersistentPath, "no-such-folder", "PlayerInfo.xml"));
        // Console output is restored before the assert, so a failing test still reports normally.
        Console.SetOut(console);
        Assert.Matches("Error: .*no-such-folder", log.ToString());
    }

    [Fact]
    public void ACsvRowWhoseLastValueIsEmptyReadsBackWhole()
    {
        MemoryStream stream = new MemoryStream();
        // The writer is disposed before ToArray, so everything it wrote is in the stream.
        using (CsvFileWriter writer = new CsvFileWriter(stream))
        {
            writer.WriteRow(new CsvRow { "a", "b,c", "" });
        }
        using CsvFileReader reader = new CsvFileReader(new MemoryStream(stream.ToArray()));
        CsvRow row = new CsvRow();
        Assert.True(reader.ReadRow(row));
        // The empty last cell must come back as a third value, and the quoted comma must stay
        // inside "b,c".
        Assert.Equal(new[] { "a", "b,c", "" }, row);
    }
}
