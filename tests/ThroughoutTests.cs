/*
 * Checks the parts of the game around a level: how run records merge into the saved best and
 * survive a restart, the audio channel manager, the routing of ad callbacks, the Javelin trap, the
 * Extensions helpers, render sorting, road mesh generation and the object pool. Each test starts
 * with Play.Fresh, or with Play.Level when it needs a running level, then calls these pieces
 * directly and lets frames pass with Play.Wait. Lose and Run are the shared helpers: the first
 * ends the current level by dropping its last runner, and the second feeds one run's counters into
 * the merge.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Loader;
using ASCSDK;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Info = InnerAnalytics.AnalytyInfo;

public class ThroughoutTests
{
    static int Scene => SceneManager.GetActiveScene().buildIndex;

    // The last runner falls: the level is lost.
    static void Lose()
    {
        // Assumes a single runner, as Play.Level starts with. y -20 is far below the -10 loss
        // line, so 0.1 s is enough.
        var runner = GM.gm.player.transform;
        runner.position = new Vector3(runner.position.x, -20, 0);
        Play.Wait(0.1f);
        Assert.True(GM.gm.IsDefeat);
    }

    static void Run(Action<Info> counters)
    {
        // Clearing first keeps counters from earlier runs out of this one. AnalytyOnGameOver then
        // merges tempInfo into analytyInfo.
        InnerAnalytics.ClearTempInfo();
        counters(InnerAnalytics.tempInfo);
        InnerAnalytics.AnalytyOnGameOver();
    }

    [Fact]
    public void RecordsMergeAtALossAreSavedAndReadBackAtTheNextStart()
    {
        Play.Level();
        // The saved records are set directly, so the merge at the loss can be checked against
        // known values.
        InnerAnalytics.analytyInfo = new Info { distance = 1, day = 7, missedCount = 4 };
        Play.Wait(3);
        int ran = InnerAnalytics.tempInfo.distance;
        // Three seconds of running counts 3 to 6 in tempInfo.distance.
        Assert.InRange(ran, 3, 6);
        Lose();
        var saved = InnerAnalytics.analytyInfo;
        Assert.True(saved.distance >= ran);
        // Day keeps the higher 7, missedCount takes this run's 0, and withOutSpeedUp counts this
        // run, which had no speed-up. tempInfo is then cleared for the next run.
        Assert.Equal((7, 0, 1), (saved.day, saved.missedCount, saved.withOutSpeedUp));
        Assert.Equal(0, InnerAnalytics.tempInfo.distance);
        Assert.Contains("\"day\":7", PlayerPrefs.GetString("innerAnalyty"));
        // the next start: the game's code, loaded afresh, reads the saved records
        var next = new AssemblyLoadContext("next start", true).LoadFromAssemblyPath(typeof(GM).Assembly.Location);
        object read = next.GetType("InnerAnalytics").GetField("analytyInfo").GetValue(null);
        // Fields are read by reflection, because the reloaded types are not the ones this code was
        // compiled against.
        int Read(string field) => (int)read.GetType().GetField(field).GetValue(read);
        Assert.Equal((saved.distance, 7, 1, saved.distanceWithOutPlayer), (Read("distance"), Read("day"), Read("withOutSpeedUp"), Read("distanceWithOutPlayer")));
    }

    [Fact]
    public void RecordMergeRules()
    {
        Play.Fresh();
        // After the first run, the records equal that run's counters. The exceptions: a run with a
        // speed-up does not count toward withOutSpeedUp, and a run with an added runner does not
        // set distanceWithOutPlayer.
        Run(t => { t.distance = 300; t.missionCount = 2; t.playerCount = 1; t.day = 2; t.missedCount = 3; t.speedUpCount = 1; });
        var a = InnerAnalytics.analytyInfo;
        Assert.Equal((300, 2, 1, 2, 3, 0, 0), (a.distance, a.missionCount, a.playerCount, a.day, a.missedCount, a.withOutSpeedUp, a.distanceWithOutPlayer));
        // a shorter run without added runners raises distanceWithOutPlayer
        Run(t => { t.distance = 200; t.missionCount = 1; t.day = 1; t.missedCount = 1; });
        // distance, missionCount and day keep the highest value, missedCount takes the latest (3 →
        // 1), and withOutSpeedUp rises by one.
        Assert.Equal((300, 2, 1, 2, 1, 1, 200), (a.distance, a.missionCount, a.playerCount, a.day, a.missedCount, a.withOutSpeedUp, a.distanceWithOutPlayer));
        // With 3 runners added, distanceWithOutPlayer stays at 200. playerCount and day rise to 3
        // and 4, missedCount becomes 0, and speedUpCount 2 leaves withOutSpeedUp at 1.
        Run(t => { t.distance = 250; t.playerCount = 3; t.speedUpCount = 2; t.day = 4; });
        Assert.Equal((300, 3, 4, 0, 1, 200), (a.distance, a.playerCount, a.day, a.missedCount, a.withOutSpeedUp, a.distanceWithOutPlayer));
        // A shorter run leaves distanceWithOutPlayer at 200. A longer run without added runners
        // lifts both it and distance to 400.
        Run(t => { t.distance = 150; });
        Assert.Equal(200, a.distanceWithOutPlayer);
        Run(t => { t.distance = 400; });
        Assert.Equal((400, 400), (a.distance, a.distanceWithOutPlayer));
    }

    [Fact]
    public void AudioChannelsPlayReplaceOrLayerAndAreCapped()
    {
        Play.Fresh();
        Play.Wait(1 / 60f);
        var ap = AM.AddAudioPlayer("TestChannel");
        // Adding a channel twice returns the same player.
        Assert.Same(ap, AM.AddAudioPlayer("TestChannel"));
        var a = AM.GetAudio("TestChannel");
        // Playing a resource path sets clip and volume and starts playback at once.
        AM.Play("TestChannel", "Musics/One", false, 0.5f);
        Assert.Equal(("Musics/One", true, 0.5f), (a.clip.name, a.isPlaying, a.volume));
        AM.Play("TestChannel", "Musics/Two");       // busy, same loop mode: a one-shot
        Assert.Equal("Musics/One", a.clip.name);
        AM.Play("TestChannel", "Musics/Three", true);   // loop mode changes: replaced
        Assert.Equal(("Musics/Three", true), (a.clip.name, a.loop));
        // A clip given directly follows the same rule: while the channel plays with the same loop
        // mode, it does not replace the clip.
        var clip = new AudioClip { name = "Given" };
        AM.Play("TestChannel", clip, true);
        Assert.Equal("Musics/Three", a.clip.name);
        a.Stop();
        AM.Play("TestChannel", clip, true, 0.3f);    // idle: replaced
        Assert.Same(clip, a.clip);
        // Continue resumes a paused channel. After removal, GetAudio throws a plain Exception,
        // which Assert.Throws<Exception> requires exactly.
        a.Pause();
        AM.Continue("TestChannel");
        Assert.True(a.isPlaying);
        AM.RemoveAduioPlayer("TestChannel");
        Assert.Throws<Exception>(() => AM.GetAudio("TestChannel"));

        var added = new List<string>();
        // Channels are added until there are 10, and an eleventh throws.
        while (AM.apDic.Count < 10) { added.Add("Cap" + added.Count); AM.AddAudioPlayer(added.Last()); }
        Assert.Throws<Exception>(() => AM.AddAudioPlayer("Eleventh"));
        added.ForEach(AM.RemoveAduioPlayer);
        // CleanUp empties the dictionary, and a fresh boot creates 5 channels again.
        AM.CleanUp();
        Assert.Empty(AM.apDic);
        Play.Fresh();
        Play.Wait(1 / 60f);
        Assert.Equal(5, AM.apDic.Count);
    }

    [Fact]
    public void AdsRouteVideoOutcomesAndShowOnlyWhatIsAsked()
    {
        Play.Level();
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            // Each callback prints a line to the console. The lines are collected here and checked
            // after the console is restored.
            AdsManager.adsHelper.OnBannerClick(true);
            AdsManager.adsHelper.OnBannerClick(false);
            AdsManager.adsHelper.OnIntersClick("4");
            // The rewarded video refills water from 30 to 100 at once and reloads scene 2 with a
            // new GM on the next frame.
            UM.um.water = 30;
            var gm = GM.gm;
            AdsManager.adsHelper.OnVideoClick();    // the stand-in's video finishes: UM.OnComplete
            Assert.Equal(100, SysData.water);
            Play.Wait(0.1f);
            Assert.NotSame(gm, GM.gm);
            Assert.Equal(2, Scene);
        }
        finally { Console.SetOut(console); }
        foreach (var line in new[] { "show a banner", "hide the banner", "interstitial for level 4", "show a rewarded video" })
            Assert.Contains(line, output.ToString());

        Lose();
        Play.Click("Retry");                // the death buttons do not answer yet
        Play.Wait(1 / 60f);
        Assert.Equal(2, Scene);
        // A skip outcome from the SDK callback is enough for Retry to answer and load scene 1.
        ASCSDKInterface.Instance.OnVideoCallBack(CallBackStatus.AdCallBackStatusSkip);
        Play.Click("Retry");
        Play.Wait(1 / 60f);
        Assert.Equal(1, Scene);
    }

    [Fact]
    public void JavelinFliesLeftTurnsNoseDownStopsLowAndGoesOnHittingARunner()
    {
        Play.Fresh();
        // A bare Javelin object is positioned by its own code: after 0.1 s it is left of x -1.
        var javelin = new GameObject("Javelin").AddComponent<Javelin>();
        Play.Wait(0.1f);
        var start = javelin.transform.position;
        float turn = javelin.transform.rotation.z;
        Assert.True(start.x < -1);
        // In 2 s it flies more than 5 units left and drops below y -2. Meanwhile the z component
        // of its rotation grows by more than 0.2 as the nose turns down, and after that it stays
        // put.
        Play.Wait(2);
        var end = javelin.transform.position;
        Assert.True(end.x < start.x - 5 && end.y < -2);
        Assert.True(javelin.transform.rotation.z > turn + 0.2f);
        Play.Wait(0.5f);
        Assert.Equal(end, javelin.transform.position);

        var hit = new GameObject("Javelin").AddComponent<Javelin>();
        // The second javelin gets a trigger collider and starts 2 units right of a runner tagged
        // Player, whose capsule is 20 units tall, so its leftward flight meets the runner. The hit
        // destroys the javelin, which Unity's == then reports as null.
        hit.gameObject.AddComponent<CapsuleCollider2D>().isTrigger = true;
        hit.transform.position = new Vector3(50, 5, 0);
        var runner = new GameObject("Runner") { tag = "Player" };
        runner.AddComponent<Rigidbody2D>();
        runner.AddComponent<CapsuleCollider2D>().size = new Vector2(1, 20);
        runner.transform.position = new Vector3(48, 0, 0);
        Play.Wait(0.2f);
        Assert.True(hit == null);
    }

    [Fact]
    public void ExtensionHelpers()
    {
        Play.Fresh();
        Play.Wait(1 / 60f);
        var go = new GameObject("Helper");
        var child = new GameObject("Child");
        go.transform.position = new Vector3(1, 2, 3);
        child.transform.parent = go.transform;
        // SetPositionX returns the new world position.
        Assert.Equal(new Vector3(5, 2, 3), go.transform.SetPositionX(5));
        go.transform.SetPositionY(6); go.transform.SetPositionZ(7);
        // The local setters act relative to the parent: parent (5, 6, 7) plus local (1, 2, 3)
        // gives world (6, 8, 10).
        child.transform.SetLocPositionX(1); child.transform.SetLocPositionY(2); child.transform.SetLocPositionZ(3);
        Assert.Equal(new Vector3(6, 8, 10), child.transform.position);
        var widget = go.transform.GetOrAddComponent<UIWidget>();
        Assert.Same(widget, go.transform.GetOrAddComponent<UIWidget>());

        // LoadRes instantiates at the given point and keeps Unity's "(Clone)" name.
        var grass = new Vector3(4, 5, 0).LoadRes("Prefabs/Scenes/Grass");
        Assert.Equal(("Grass(Clone)", new Vector3(4, 5, 0)), (grass.name, grass.transform.position));
        // CheckLanguageId reads LANG: zh_TW gives 1 and en_US gives 0. The old LANG is put back so
        // later tests see it.
        string lang = Environment.GetEnvironmentVariable("LANG");
        Environment.SetEnvironmentVariable("LANG", "zh_TW.UTF-8");
        int zh = 0.CheckLanguageId();
        Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
        int en = 0.CheckLanguageId();
        Environment.SetEnvironmentVariable("LANG", lang);
        Assert.Equal((1, 0), (zh, en));
        // Both 120 and 0 leave the frame rate at 60. A value of -1 keeps the screen awake, and 0
        // hands sleep back to the system.
        go.SysDefaultSet(120, -1);
        Assert.Equal((60, SleepTimeout.NeverSleep), (Application.targetFrameRate, Screen.sleepTimeout));
        go.SysDefaultSet(0, 0);
        Assert.Equal((60, SleepTimeout.SystemSetting), (Application.targetFrameRate, Screen.sleepTimeout));

        // Once a value is stored, GetPref returns it, so the second call gets 3 rather than 9.
        Assert.Equal(3, 3.GetPref("TestKey"));
        Assert.Equal(3, 9.GetPref("TestKey"));
        Assert.Equal(3, 2.SavePref("TestKey", true));      // best only: a lower value is not saved
        // With best-only saving, 8 beats 3 and is kept; without it, 2 overwrites. Floats follow
        // the same rule.
        Assert.Equal(8, 8.SavePref("TestKey", true));
        Assert.Equal(2, 2.SavePref("TestKey"));
        Assert.Equal(1.5f, 1.5f.SavePref("TestFloat", true));
        Assert.Equal(1.5f, 0.5f.SavePref("TestFloat", true));

        // Each left-side check is paired with a point on the other side of the same line.
        Assert.True(new Vector2(0, 1).PointOnLeftSide2D(new Vector2(1, 0), new Vector2(0, 0)));
        Assert.False(new Vector2(0, 1).PointOnLeftSide2D(new Vector2(1, 0), new Vector2(2, 5)));
        Assert.True(new Vector3(0, 0, 1).PointOnLeftSide3D(new Vector3(1, 0, 0), new Vector3(0, 9, 0)));
        Assert.False(new Vector3(0, 0, 1).PointOnLeftSide3D(new Vector3(1, 0, 0), new Vector3(2, 9, 5)));
        // a start point at x 0 or below, and a line across x
        Assert.True(new Vector2(0, 1).PointOnLeftSide2D(new Vector2(-1, 0), new Vector2(-2, 0)));
        Assert.True(new Vector2(1, 0).PointOnLeftSide2D(Vector2.zero, new Vector2(3, 1)));
        Assert.False(new Vector2(1, 0).PointOnLeftSide2D(Vector2.zero, new Vector2(3, -1)));
        Assert.True(new Vector3(0, 0, 1).PointOnLeftSide3D(new Vector3(-1, 0, 0), new Vector3(-2, 9, 0)));
        Assert.True(new Vector3(1, 0, 0).PointOnLeftSide3D(Vector3.zero, new Vector3(3, 0, 1)));
        // Gives the distance from a point to the line through two points: (0, 3) lies 3 above the
        // x axis.
        Assert.Equal(3, new Vector2(0, 3).DisOfPoint2Vector(new Vector2(-1, 0), new Vector2(1, 0)), 4);
        Assert.Equal(3, new Vector3(0, 7, 3).DisOfPoint2Vector(new Vector3(-1, 0, 0), new Vector3(1, 5, 0)), 4);
        // GetArcY gives 2.5 for a target at the same point and -2.5 for a target 5 units along x.
        Assert.Equal((2.5f, -2.5f), (Vector3.zero.GetArcY(Vector3.zero), Vector3.zero.GetArcY(new Vector3(5, 0, 0))));
        Vector3 dir = Vector3.right;
        // AngleFront returns the signed angle to the target, +45 above and -45 below, and writes
        // the direction into dir.
        Assert.Equal(45, Vector3.zero.AngleFront(new Vector3(1, 1, 0), ref dir), 3);
        Assert.Equal(new Vector3(1, 1, 0), dir);
        dir = Vector3.right;
        Assert.Equal(-45, Vector3.zero.AngleFront(new Vector3(1, -1, 0), ref dir), 3);
        var cam = new GameObject("Cam").AddComponent<Camera>();
        Vector2 look = Vector2.zero;
        // AngleFromObjToMouse takes screen points and the new camera; both points here give 45
        // degrees.
        Assert.Equal(45, Vector3.zero.AngleFromObjToMouse(new Vector3(1000, 720, 0), ref look, cam), 3);
        Assert.Equal(45, Vector3.zero.AngleFromObjToMouse(new Vector3(280, 720, 0), ref look, cam), 3);
        // isEven holds for negative numbers too.
        Assert.Equal((true, false, true), (4.isEven(), 3.isEven(), (-2).isEven()));
        var modes = new HashSet<Extensions.SortMode>();
        // A hundred draws reach both SortMode values, and RandomEnum on an int throws.
        for (int i = 0; i < 100; i++) modes.Add(Extensions.SortMode.Increase.RandomEnum());
        Assert.Equal(2, modes.Count);
        Assert.Throws<InvalidOperationException>(() => 1.RandomEnum());
        int got = 0;
        ((MyAction)null).DoAction();
        ((MyAction)(() => got++)).DoAction();
        ((MyAction<int>)(v => got += v)).DoAction(10);
        Assert.Equal(11, got);
        // IsRealizedInterface matches interfaces by name.
        Assert.True(new GameItem().IsRealizedInterface("IPoolChild"));
        Assert.False(new GameItem().IsRealizedInterface("IDisposable"));

        var shaken = new GameObject("Shaken").transform;
        // The shake coroutine runs on widget, since a coroutine needs a MonoBehaviour to run on.
        // The position moves during the shake and returns to zero when it ends.
        widget.StartCoroutine(shaken.StartShake(0.5f, 1f));
        Play.Wait(0.3f);
        Assert.NotEqual(Vector3.zero, shaken.position);
        Play.Wait(0.3f);
        var still = shaken.position;
        Play.Wait(0.2f);
        Assert.Equal(still, shaken.position);
        Assert.Equal(Vector3.zero, shaken.position);

        int loads = 0, loaded = -1;
        // The listener counts each scene load. LoadSceneLater switches to scene 1 only after its
        // 0.5 s delay.
        go.AddListenerOnLoaded((s, m) => { loads++; loaded = s.buildIndex; });
        widget.StartCoroutine(go.LoadSceneLater(1, 0.5f));
        Play.Wait(0.4f);
        Assert.Equal(0, go.GetLoadSceneId());
        Play.Wait(0.2f);
        Assert.Equal((1, 1, 1), (Scene, loads, loaded));
        // ReLoadScene loads the current scene 1 again, and LoadScene(0) goes back to the start.
        go.ReLoadScene();
        Play.Wait(1 / 60f);
        Assert.Equal((1, 2), (go.GetLoadSceneId(), loads));
        go.LoadScene(0);
        Play.Wait(1 / 60f);
        Assert.Equal((0, 3, 0), (Scene, loads, loaded));
    }

    [Fact]
    public void SortLayerNumbersChildRenderersByOriginalOrder()
    {
        Play.Fresh();
        var parent = new GameObject("Sorted");
        var renderers = new[] { 1, 2, 3 }.Select(order =>
        {
            var r = new GameObject("Part" + order).AddComponent<SpriteRenderer>();
            r.transform.parent = parent.transform;
            r.sortingOrder = order;
            return r;
        }).ToArray();
        // SortLayer renumbers the children by their old order so the highest lands on the given
        // number: 1, 2, 3 become 8, 9, 10. All of them move to the given sorting layer.
        parent.SortLayer(10, "Front");
        Assert.Equal(new[] { 8, 9, 10 }, renderers.Select(r => r.sortingOrder));
        Assert.All(renderers, r => Assert.Equal("Front", r.sortingLayerName));
        // In Increase mode the numbers count down from the given one instead: 1, 2, 3 become 5, 4,
        // 3.
        parent.SortLayer(5, "Back", Extensions.SortMode.Increase);
        Assert.Equal(new[] { 5, 4, 3 }, renderers.Select(r => r.sortingOrder));

        Renderer[] list = renderers.OrderBy(r => r.name).ToArray();   // orders 5,4,3
        // SortRenderList reassigns the same numbers in list order, rising for Increase and falling
        // for Decrease.
        list.SortRenderList(Extensions.SortMode.Increase);
        Assert.Equal(new[] { 3, 4, 5 }, list.Select(r => r.sortingOrder));
        list.SortRenderList(Extensions.SortMode.Decrease);
        Assert.Equal(new[] { 5, 4, 3 }, list.Select(r => r.sortingOrder));
        list = new Renderer[] { renderers[1], renderers[0], renderers[2] };     // 4,5,3
        // The default mode falls too: 4, 5, 3 become 5, 4, 3.
        list.SortRenderList();
        Assert.Equal(new[] { 5, 4, 3 }, list.Select(r => r.sortingOrder));
    }

    [Fact]
    public void PolyMeshTopEdgeStaysInBandClosesLoopAndIsFoundOnTheRoad()
    {
        Play.Fresh();
        var road = new GameObject("Road").AddComponent<PolyMesh2D>();
        road.gameObject.layer = LayerMask.NameToLayer("Road");
        road.transform.position = new Vector3(10, 0.5f, 0);
        // DefaultSet with 14 gives 14 top points, as on the level's roads.
        road.DefaultSet(14, new Material(), 1);
        // The shape is random, so it is rebuilt 40 times and each result is checked.
        for (int n = 0; n < 40; n++)
        {
            road.MeshBound(3f, 5f, -2f, 2f, 50, 1.5f, -1f);
            var top = road.toppoints;
            Assert.Equal(Vector2.zero, top[0]);
            for (int i = 1; i < 14; i++)
            {
                // Each top point stays within -1 to 1.5 in world y (local y plus the piece's 0.5),
                // each step in x is 3 to 5, and the bottom points sit at local -50.5.
                Assert.InRange(top[i].y + 0.5f, -1.0001f, 1.5001f);
                Assert.InRange(top[i].x - top[i - 1].x, 2.999f, 5.001f);
                Assert.Equal(-50.5f, road.botpoints[i].y, 3);
            }
            var round = road.roundpoints;
            Assert.Equal(29, round.Length);
            // The outline runs along the 14 top points, back along the 14 bottom points in
            // reverse, and closes at top[0], for 29 points.
            for (int i = 0; i < 14; i++) Assert.Equal((top[i], road.botpoints[i]), (round[i], round[27 - i]));
            Assert.Equal(top[0], round[28]);
            // wide is the x of the last top point.
            Assert.Equal(top[13].x, road.wide, 3);
        }
        Assert.Equal(78, road.GetComponent<MeshFilter>().mesh.vertices.Length);
        road.AddEdge2D();
        var pts = road.toppoints;
        // The edge collider gets the top points unchanged.
        Assert.Equal(pts, road.GetComponent<EdgeCollider2D>().points);
        Vector2 a = pts[3] + new Vector2(10, 0.5f), b = pts[4] + new Vector2(10, 0.5f);
        float x = (a.x + b.x) / 2, y = (a.y + b.y) / 2;
        // Between points 3 and 4 the surface is the straight segment, so the found y is its
        // midpoint plus the 0.5 offset. A layer with no road leaves y at 99.
        var onRoad = new Vector2(x, 99).SetYAwayRoad(0.5f);
        Assert.Equal(y + 0.5f, onRoad.y, 3);
        Assert.Equal(99, new Vector2(x, 99).SetYAwayRoad(0.5f, 500, 800, "ForRoad").y);
        var above = new GameObject("Above").transform;
        above.position = new Vector3(x, y + 2, 0);
        // GetYAwayRoad gives the height above the road, 2 here, and 9999 when there is no road.
        Assert.Equal(2, above.GetYAwayRoad(0.5f, "Road"), 3);
        Assert.Equal(9999, above.GetYAwayRoad(0.5f, "ForRoad"));
    }

    [Fact]
    public void PoolHandsOutChildrenRoundRobinAndResetsReusedOnes()
    {
        Play.Fresh();
        // The true flag makes the pool create its 3 children up front.
        var pool = new PoolManager<ItemGrass>("Prefabs/Scenes/Grass", 3, true);
        var first = pool.New(new Vector3(1, 0, 0));
        Assert.True(first.obj.activeSelf);
        Assert.Equal(new Vector3(1, 0, 0), first.obj.transform.position);
        var others = new[] { pool.New(new Vector3(2, 0, 0)), pool.New() };
        // New() with no point puts the object at (-300, 50, 0).
        Assert.Equal(new Vector3(-300, 50, 0), others[1].obj.transform.position);
        Assert.Equal(3, others.Append(first).Select(c => c.obj).Distinct().Count());
        first.obj.SetActive(false);
        // A deactivated child is handed out again and moved to the new point. The next request
        // then goes to others[0], in turn.
        Assert.Same(first, pool.New(new Vector3(9, 1, 0)));
        Assert.True(first.obj.activeSelf);
        Assert.Equal(new Vector3(9, 1, 0), first.obj.transform.position);
        Assert.Same(others[0], pool.New(new Vector3(3, 3, 0)));

        // Without the flag, children are made on demand.
        var lazy = new PoolManager<ItemGrass>("Prefabs/Scenes/Grass", 2);
        var made = lazy.New(new Vector3(5, 0, 0));
        Assert.Equal(("Grass(Clone)", new Vector3(5, 0, 0)), (made.obj.name, made.obj.transform.position));
        Assert.NotSame(made, lazy.New(new Vector3(6, 0, 0)));
        // A third request on a pool of 2 comes back to the first child, and New moves it from zero
        // to the new point.
        made.obj.transform.position = Vector3.zero;
        Assert.Same(made, lazy.New(new Vector3(7, 0, 0)));
        Assert.Equal(new Vector3(7, 0, 0), made.obj.transform.position);
    }
}
