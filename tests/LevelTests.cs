/*
 * Plays the first level frame by frame and checks what a player would see. Each test calls
 * Play.Level, which boots a fresh game with its own saved settings, skips from the title to scene
 * 2 and waits. The test then drives runners, traps, buttons and resources through the GM.gm, UM.um
 * and SysData singletons and lets time pass with Play.Wait. The small helpers find UI widgets
 * under "UI Root", spawn prefabs at given points and place points on the road surface. Clear and
 * Hold take random traps, pickups and buffs out of play, so the numbers a test checks depend only
 * on what it puts on the road. Each test starts its own level, because all of them share these
 * static singletons and run one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Level scenes (jobs 8-22): each test skips the title to a level and plays it frame by frame.</summary>
public class LevelTests
{
    /// <summary>
    /// Searches all scene objects for the root on every call, so it finds the root of whichever
    /// level is loaded now. First throws if there is no root, and a wrong path gets null from Find,
    /// so Label then fails on it.
    /// </summary>
    static Transform UI(string path) => Host.SceneObjects().First(g => g.name == "UI Root").transform.Find(path);
    static UILabel Label(string path) => UI(path).GetComponent<UILabel>();
    /// <summary>
    /// Looks among the children of GM.gm.moveTran, which these tests treat as the camera's
    /// position, so these layers move along with the camera.
    /// </summary>
    static Transform Cam(string name) => GM.gm.moveTran.Find(name);
    /// <summary>
    /// LoadRes instantiates the resource at pos, so a "Grass" prefab becomes "Grass(Clone)" there,
    /// and the component of type T is read from the new object.
    /// </summary>
    static T Put<T>(string path, Vector3 pos) => Extensions.LoadRes(pos, path).GetComponent<T>();
    /// <summary>
    /// Gives the point exactly on the top edge of the upper road at x, with zero offset. The road
    /// checks show that an offset of 0.5 lands 0.5 above the edge, and that a layer with no road
    /// leaves y unchanged.
    /// </summary>
    static Vector3 Road(float x) => new Vector2(x, 0).SetYAwayRoad(0, 500, 800, "Road");
    /// <summary>
    /// World x of a road piece's right end. Every collider has 14 points, so index 13 is the last.
    /// A piece at x 10 whose last point is at local x 52 ends at 62.
    /// </summary>
    static float End(PolyMesh2D r) => r.transform.position.x + r.GetComponent<EdgeCollider2D>().points[13].x;
    /// <summary>
    /// Build index of the loaded scene: 0 after Home, 1 after Retry and between levels, 2 for the
    /// first level and 3 to 8 for later levels.
    /// </summary>
    static int Scene => SceneManager.GetActiveScene().buildIndex;

    /// <summary>Clears the road and has the runners stand still, as before the guard is dismissed, so
    /// random terrain and pickups still in flight cannot change the outcome.</summary>
    static void Hold()
    {
        Clear();
        // Time keeps running, so upkeep, raids and the helper buttons still come on schedule. The
        // runners stay put, and the add-runner and speed buttons do nothing until HideGuard is
        // clicked.
        SysData.isGuard = false;
    }

    /// <summary>Takes the random traps and pickups off the road, and any buff already picked up.</summary>
    static void Clear()
    {
        // Deactivates rather than destroys, so references a test holds stay valid. Only objects
        // present now are affected; road pieces moved ahead later can bring new ones.
        foreach (var g in Host.SceneObjects())
            if (g.GetComponent<BaseTrap>() != null || g.GetComponent<Item>() != null) g.SetActive(false);
        // Resets the buff flags of the lead runner only; followers keep theirs.
        GM.gm.player.IsSpeedUp = GM.gm.player.IsItemAdd = false;
    }

    /// <summary>Drops the lead runner below the road, and waits until it has fallen.</summary>
    static void Fall(float wait)
    {
        var p = GM.gm.player;
        // Only y changes. -9.5 is just above the -10 line at which a runner is lost, so the runner
        // crosses it after a short fall, and wait must cover that fall.
        p.transform.position = new Vector3(p.transform.position.x, -9.5f, 0);
        Play.Wait(wait);
    }

    [Fact]
    public void LevelStartShowsDayAndResourcesFadesInAndFreezesTimeUntilTheGuardIsDismissed()
    {
        // guided false leaves IsGuided unset, so the guard panel is shown. A 0.8 s wait catches
        // the black cover still half faded.
        Play.Level(false, () => { SysData.person = 2; SysData.day = 3; SysData.water = 150; SysData.weapon = 7; }, 0.8f);
        Assert.Equal(2, Scene);
        Assert.NotNull(GM.gm.player);
        Assert.InRange(UI("Black").GetComponent<UISprite>().alpha, 0.5f, 1f);
        Assert.Equal("Day 3\nDesert", Label("Title").text);
        // The person label shows 20 per runner, so 2 runners read "40". Food, wood and rock keep
        // their start-up values because data leaves them alone.
        foreach (var (name, text) in new[] { ("Person", "40"), ("Water", "150"), ("Food", "100"), ("Weapon", "7"), ("Wood", "0"), ("Rock", "0") })
            Assert.Equal(text, Label($"{name}/{name}Label").text);
        Assert.True(UI("Guard").gameObject.activeSelf);

        // Two seconds after the skip the fade is over, yet the guard keeps the level frozen.
        Play.Wait(1.2f);
        Assert.True(UI("Black").GetComponent<UISprite>().alpha <= 0);
        Assert.Equal(0, Time.timeScale);
        var p = GM.gm.player;
        float x = p.transform.position.x, t = Time.time;
        // These clicks change nothing while frozen: there is no jump and no speed-up. The runner
        // count of 2 comes from SysData.person, not from AddPlayer.
        Play.Click("PlayerJump"); Play.Click("AddPlayer"); Play.Click("AddSpeed");
        Assert.Equal(0, p.dropSpeed);
        Assert.Equal(2, GM.gm.players.Count);
        Assert.False(p.IsSpeedUp);
        // 20 s of frames: the raid at 15 s, the upkeep and the add-runner button wait in scaled time.
        Play.Wait(20f);
        // With timeScale 0, Unity's Time.time does not advance, so it stays equal across the whole
        // wait, and the runner has not moved.
        Assert.Equal(t, Time.time);
        Assert.Equal(x, p.transform.position.x);
        Assert.Equal(0, Label("EventTitle").alpha);
        Assert.Equal(150, SysData.water);
        // The add-runner button only shows after 14 s of scaled time, so it is still hidden here.
        Assert.False(UI("AddPlayerButton").gameObject.activeSelf);

        // HideGuard restores timeScale 1, hides the panel and saves IsGuided as 1.
        Play.Click("HideGuard");
        Assert.Equal(1, Time.timeScale);
        Assert.False(UI("Guard").gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("IsGuided"));
        Play.Wait(1f);
        // The lead runs at about 6 units per second, so 1 s should carry it well past 3 units.
        Assert.True(p.transform.position.x > x + 3);
    }

    [Fact]
    public void RoadPiecesMoveAheadWithObjectsAndTheEndMarkerComesPastDistance200()
    {
        Play.Level();
        var roads = Host.SceneObjects().Select(g => g.GetComponent<PolyMesh2D>()).Where(r => r != null).ToList();
        // Each piece has 14 top points. Its line renderer therefore gets 29 positions (14 top, 14
        // bottom and one to close the loop), and its collider gets 14 points.
        Assert.Equal(4, roads.Count);
        foreach (var r in roads)
        {
            Assert.Equal(78, r.GetComponent<MeshFilter>().mesh.vertices.Length);
            Assert.Equal(29, r.GetComponent<LineRenderer>().positionCount);
            Assert.Equal(14, r.GetComponent<EdgeCollider2D>().points.Length);
        }
        var traps = Host.SceneObjects().Select(g => g.GetComponent<BaseTrap>()).Where(t => t != null).ToList();
        // No trap lies within the first 25 units.
        Assert.All(traps, t => Assert.True(t.transform.position.x > 25));
        // Traps below y -2.5 sit on the lower road, and only wolves are placed there.
        Assert.All(traps.Where(t => t.transform.position.y < -2.5f), t => Assert.IsType<Wolf>(t));

        // Takes the upper pieces only, ordered by right end, so up[0] is the piece furthest
        // behind.
        var up = roads.Where(r => r.gameObject.layer == LayerMask.NameToLayer("Road")).OrderBy(End).ToList();
        float far = End(up[1]);
        var cam = GM.gm.moveTran.position;
        // Placing the camera 24 units short of the second piece's end leaves up[0] behind it.
        // After a few frames, up[0] is expected to have been moved ahead of up[1].
        GM.gm.moveTran.position = new Vector3(far - 24, cam.y, cam.z);
        Play.Wait(0.2f);
        float from = up[0].transform.position.x, to = End(up[0]);
        // The moved piece starts 8 to 16 units after up[1] ends and is 39 to 65 units long. The
        // 0.01 margins allow for float error.
        Assert.InRange(from - far, 8 - 0.01f, 16 + 0.01f);
        Assert.InRange(to - from, 39 - 0.01f, 65 + 0.01f);
        // A moved piece brings grass, pickups or traps along with it on the upper road.
        Assert.Contains(Host.SceneObjects(), g => (g.name.StartsWith("Grass") || g.GetComponent<Item>() != null || g.GetComponent<BaseTrap>() != null)
            && g.transform.position.x >= from && g.transform.position.x <= to && g.transform.position.y > -2.5f);

        Assert.DoesNotContain(Host.SceneObjects(), g => g.CompareTag("EndJump"));
        // The end marker only appears once the runner is far enough along. Placing the runner at x
        // 1010 makes that happen, and the marker lands at the end of the furthest road piece.
        GM.gm.player.transform.position = new Vector3(1010, 5, 0);
        Play.Wait(0.15f);
        var end = Host.SceneObjects().Single(g => g.CompareTag("EndJump"));
        Assert.Equal(roads.Max(End), end.transform.position.x, 3);
    }

    [Fact]
    public void RunnersComeEvery0_3sFollowersCloseTheGapAndTheCameraFollowsNeverBackward()
    {
        // wait 0 starts counting right after the skip, before the first runner exists.
        Play.Level(data: () => SysData.person = 3, wait: 0);
        var born = new List<float>();
        // Runs 120 frames of 1/60 s, which is 2 s. A birth is recorded on the first frame the
        // runner list grows, and only once scene 2 is loaded.
        for (int i = 0; i < 120; i++)
        {
            Play.Wait(1 / 60f);
            if (Scene == 2 && GM.gm.players.Count > born.Count) born.Add(Time.time);
        }
        Assert.Equal(3, born.Count);
        // Births 0.28 to 0.34 s apart allow a frame or two of error around 0.3 s.
        Assert.InRange(born[1] - born[0], 0.28f, 0.34f);
        Assert.InRange(born[2] - born[1], 0.28f, 0.34f);
        Clear();

        var lead = GM.gm.player;
        var cam = GM.gm.moveTran;
        float c0 = cam.position.x;
        // The distance label reads like "12m"; trimming the m leaves the number.
        int d0 = int.Parse(Label("Distance").text.TrimEnd('m'));
        Play.Wait(2f);
        // Over 2 s the camera moves more than 8 units but stays behind or level with the lead.
        // Over the same time the distance counter rises by only 1 to 3.
        Assert.True(cam.position.x > c0 + 8);
        Assert.True(cam.position.x <= lead.transform.position.x);
        Assert.InRange(int.Parse(Label("Distance").text.TrimEnd('m')) - d0, 1, 3);

        var follower = GM.gm.players[1];
        // Pushed 3 units back, the follower must run more than 1 unit per second faster than the
        // lead and win back at least 0.5 units within 1 s.
        follower.transform.position += Vector3.left * 3;
        float gap = lead.transform.position.x - follower.transform.position.x;
        Play.Wait(1f);
        Assert.True(follower.M_Speed > lead.M_Speed + 1);
        Assert.True(lead.transform.position.x - follower.transform.position.x < gap - 0.5f);

        float c1 = cam.position.x;
        // Pulling the lead 10 units back must not pull the camera back.
        lead.transform.position += Vector3.left * 10;
        Play.Wait(0.3f);
        Assert.True(cam.position.x >= c1);
    }

    /// <summary>Runs frames until the runner has landed, and gives the highest y it reached.</summary>
    static float Peak(Player p)
    {
        // Stops after 180 frames (3 s) or as soon as both flags are off. A runner that is not in
        // the air gives its current y at once.
        float top = p.transform.position.y;
        for (int i = 0; i < 180 && (p.IsJump || p.IsFly); i++)
        {
            Play.Wait(1 / 60f);
            top = Math.Max(top, p.transform.position.y);
        }
        return top;
    }

    [Fact]
    public void TapJumpsTapInTheAirFliesHigherLandingClearsBothAndRunnersActInTurn()
    {
        Play.Level();
        Clear();
        var p = GM.gm.player;
        float y = p.transform.position.y;
        // Click acts at once, so IsJump is set before any frame runs.
        Play.Click("PlayerJump");
        Assert.True(p.IsJump);
        float jump = Peak(p) - y;
        // A plain jump rises 1.5 to 4 units and ends with the runner running again.
        Assert.InRange(jump, 1.5f, 4f);
        Assert.False(p.IsJump);
        Assert.True(p.IsState("Run"));

        y = p.transform.position.y;
        Play.Click("PlayerJump");
        Play.Wait(0.1f);
        Assert.True(p.IsState("Jump"));
        // A second tap 0.1 s into the jump turns it into flight. Flight clears IsJump and must
        // climb more than 1 unit above the plain jump.
        Play.Click("PlayerJump");
        Play.Wait(1 / 60f);
        Assert.True(p.IsState("Fly"));
        Assert.False(p.IsJump);
        Assert.True(Peak(p) - y > jump + 1);
        Assert.False(p.IsFly);
        Assert.True(p.IsState("Run"));

        // A new level is started within the same test for the three-runner part.
        Play.Level(data: () => SysData.person = 3);
        Clear();
        Play.Wait(0.5f);
        var all = GM.gm.players;
        Assert.All(all, r => Assert.True(r.IsState("Run")));
        // Followers copy the jump in turn: the second runner starts between 0.1 and 0.25 s after
        // the tap, and the third between 0.25 and 0.45 s.
        Play.Click("PlayerJump");
        Assert.True(all[0].IsJump);
        Play.Wait(0.1f);
        Assert.False(all[1].IsJump);
        Play.Wait(0.15f);
        Assert.True(all[1].IsJump);
        Assert.False(all[2].IsJump);
        Play.Wait(0.2f);
        Assert.True(all[2].IsJump);
    }

    [Fact]
    public void SlideDropsTheRunnerToTheLowerRoadWhereItRunsOn()
    {
        Play.Level();
        Clear();
        var p = GM.gm.player;
        // The slide moves the runner to the "ForPlayer" layer and down to the lower road; 1.2 s
        // gives it time to land.
        Play.Click("PlayerDrop");
        Play.Wait(1.2f);
        Assert.Equal("ForPlayer", LayerMask.LayerToName(p.gameObject.layer));
        Assert.True(p.transform.position.y < -3);
        Assert.True(p.IsState("Run"));
        float x = p.transform.position.x;
        Play.Wait(0.5f);
        // The runner keeps running after landing, covering more than 2 units in 0.5 s while
        // staying between y -5.5 and -3.
        Assert.True(p.transform.position.x > x + 2);
        Assert.InRange(p.transform.position.y, -5.5f, -3f);
    }

    [Fact]
    public void FallingBelowMinus10LosesARunnerAndTheLastOneLosesTheLevel()
    {
        Play.Level(data: () => SysData.person = 2);
        Clear();
        var lead = GM.gm.player;
        var other = GM.gm.players[1];
        // Console output is captured so the interstitial message printed at the loss can be
        // checked. The finally block puts the console back even if an assert fails.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            Fall(0.5f);
            // Unity's overloaded == reports a destroyed object as null, which Assert.Null would
            // not see.
            Assert.True(lead == null);
            // The survivor becomes the lead, and person drops to 1, shown as "20".
            Assert.Equal(new[] { other }, GM.gm.players);
            Assert.Same(other, GM.gm.player);
            Assert.Equal(1, SysData.person);
            Assert.Equal("20", Label("Person/PersonLabel").text);
            Assert.False(GM.gm.IsDefeat);

            // The second fall takes the last runner, and the longer wait leaves time for the
            // defeat screen.
            Fall(1.5f);
            Assert.True(GM.gm.IsDefeat);
            Assert.Equal("Kuafu died in ambush in Desert on day 1", Label("DieText").text);
            Assert.Contains("interstitial for level 2", output.ToString());
        }
        finally { Console.SetOut(console); }
    }

    [Fact]
    public void WolfWakesWithin12AndRunsAtTheRunnerAJumpKillsItAGroundedRunnerDies()
    {
        Play.Level();
        Clear();
        var p = GM.gm.player;
        // The runner jumps first, so the wolf placed right under it meets an airborne runner and
        // dies. It goes to its Dead state, and its collider becomes a trigger that no longer
        // blocks.
        Play.Click("PlayerJump");
        Play.Wait(1 / 60f);
        var stomped = Put<Wolf>("Prefabs/Traps/Wolf", Road(p.transform.position.x));
        Play.Wait(0.1f);
        Assert.True(stomped.m_anim.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Dead"));
        Assert.True(stomped.GetComponent<CapsuleCollider2D>().isTrigger);
        Assert.False(p.IsDead);

        // Waits for the landing before placing the second wolf.
        Peak(p);
        // At 13 units ahead, the wolf is just outside its wake range of 12. At about 6 units per
        // second the runner closes 1.2 units in 0.2 s, which brings the wolf within range.
        var wolf = Put<Wolf>("Prefabs/Traps/Wolf", Road(p.transform.position.x + 13));
        Play.Wait(1 / 60f);
        Assert.False(wolf.IsAwake);
        Play.Wait(0.2f);
        Assert.True(wolf.IsAwake);
        float x = wolf.transform.position.x;
        Play.Wait(0.2f);
        // Once awake, the wolf moves left, towards the runner.
        Assert.True(wolf.transform.position.x < x);
        // Allows up to 2 s for the grounded runner to meet the wolf. A wolf that kills keeps a
        // solid collider.
        for (int i = 0; i < 120 && !p.IsDead; i++) Play.Wait(1 / 60f);
        Assert.True(p.IsDead);
        Assert.False(wolf.GetComponent<CapsuleCollider2D>().isTrigger);
    }

    [Fact]
    public void CrowWakesDivesDownLeftAfter0_6sAndKillsOnlyAGroundedRunner()
    {
        Play.Level();
        Clear();
        var p = GM.gm.player;
        // Placed 11 units ahead and 6 up, the crow wakes on the first frame.
        var crow = Put<Crow>("Prefabs/Traps/Crow", p.transform.position + new Vector3(11, 6, 0));
        Play.Wait(1 / 60f);
        Assert.True(crow.IsAwake);
        var start = crow.transform.position;
        Play.Wait(0.5f);
        // The crow hovers in place for at least 0.5 s. By 0.7 s NeedGo is set and it has moved.
        Assert.Equal(start, crow.transform.position);
        Play.Wait(0.2f);
        Assert.True(crow.NeedGo);
        var way = crow.transform.position - start;
        Assert.True(way.x < 0);
        // The slope y/x must equal tan 25°, about 0.47, checked to 2 decimals. Since x is
        // negative, y is negative too, so the crow dives down and to the left at 25° below the
        // horizontal.
        Assert.Equal(Math.Tan(25 * Math.PI / 180), way.y / way.x, 2);
        // Removing the crow keeps it from reaching the runner in the next part.
        crow.OnDelete();

        Play.Click("PlayerJump");
        Play.Wait(1 / 60f);
        // A crow half a unit above a runner in the air does no harm, while the same placement
        // above the landed runner kills it.
        Put<Crow>("Prefabs/Traps/Crow", p.transform.position + Vector3.up * 0.5f);
        Play.Wait(0.1f);
        Assert.False(p.IsDead);
        Peak(p);
        Put<Crow>("Prefabs/Traps/Crow", p.transform.position + Vector3.up * 0.5f);
        Play.Wait(0.1f);
        Assert.True(p.IsDead);
    }

    [Fact]
    public void BuffsCancelEachOtherAndBottonBlocksReleaseResourcesIntoTheRunner()
    {
        Play.Level();
        Hold();
        var p = GM.gm.player;
        // Pick spawns the block "Botton" + i on the runner, so it is taken on the next frames.
        // Hold keeps the runner in place over it.
        GameObject Pick(int i) => Put<Transform>("Prefabs/Items/Botton" + i, p.transform.position).gameObject;

        // Four blocks at once, so the ranges of released items do not overlap with and without ItemAdd.
        int weapon = SysData.weapon;
        // Without ItemAdd, four weapon blocks give 4 to 8 weapons in all, released over the 3 s
        // wait, and the label follows the value.
        for (int i = 0; i < 4; i++) Pick(4);
        Play.Wait(3f);
        Assert.InRange(SysData.weapon - weapon, 4, 8);
        Assert.Equal($"{SysData.weapon}", Label("Weapon/WeaponLabel").text);

        // Botton1 gives SpeedUp: the block disappears, and the icon and effect show on the runner.
        var speedUp = Pick(1);
        Play.Wait(0.1f);
        Assert.True(p.IsSpeedUp);
        Assert.False(speedUp.activeSelf);
        Assert.Equal("Sprites/Items/SpeedUp", p.transform.Find("Icon").GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(p.transform.Find("ItemEffect").gameObject.activeSelf);

        // Botton0 gives ItemAdd, which turns SpeedUp off; the icon changes to match.
        var itemAdd = Pick(0);
        Play.Wait(0.1f);
        Assert.True(p.IsItemAdd);
        Assert.False(p.IsSpeedUp);
        Assert.False(itemAdd.activeSelf);
        Assert.Equal("Sprites/Items/ItemAdd", p.transform.Find("Icon").GetComponent<SpriteRenderer>().sprite.name);
        // Botton9 stays on the road while ItemAdd is held.
        var held = Pick(9);
        Play.Wait(0.1f);
        Assert.True(held.activeSelf);

        int food = SysData.food;
        for (int i = 0; i < 4; i++) Pick(3);
        Play.Wait(3f);
        // Under ItemAdd, four food blocks give 8 to 12. A SpeedUp block then turns ItemAdd off
        // again.
        Assert.InRange(SysData.food - food, 8, 12);
        Pick(1);
        Play.Wait(0.1f);
        Assert.True(p.IsSpeedUp);
        Assert.False(p.IsItemAdd);
    }

    static int Need()
    {
        // The anchored pattern must match the whole title. On a mismatch, the assert message shows
        // the actual text.
        var m = Regex.Match(Label("EventTitle").text, @"^LiMu attacks, we need (\d+) sets of weapons$");
        Assert.True(m.Success, Label("EventTitle").text);
        return int.Parse(m.Groups[1].Value);
    }

    [Fact]
    public void RaidIsCalled15sInAndCountsDown45s()
    {
        Play.Level();
        Hold();
        // Level has already waited 2 s, so 12 s more puts this 14 s after the skip, and the title
        // is still hidden.
        Play.Wait(12f);
        Assert.Equal(0, Label("EventTitle").alpha);
        int frames = 0;
        // The title first shows after 60 to 150 frames, that is 1 to 2.5 s later. The loop gives
        // up after 240 frames.
        for (; frames < 240 && Label("EventTitle").alpha <= 0; frames++) Play.Wait(1 / 60f);
        Assert.InRange(frames, 60, 150);
        Assert.InRange(Need(), 10, 15);
        // The raid raises eventCount to 2, and its timer starts at 45 s.
        Assert.Equal(2, SysData.eventCount);
        Assert.Equal("Remaining time 45s", Label("EventTimer").text);
        // About 11.7 s later the timer reads 35 or 36. It therefore counts down about one per
        // second, with a second of slack.
        Play.Wait(100 / 60f + 10f);
        Assert.True(Label("EventTitle").alpha >= 1);
        Assert.InRange(int.Parse(Regex.Match(Label("EventTimer").text, @"\d+").Value), 35, 36);
    }

    [Fact]
    public void RaidWinPaysWeaponsAndGives10To29_LossPaysWeaponsAndTakesFloorOf30Percent()
    {
        Play.Level();
        Hold();
        UM.um.StopAllCoroutines(); // no upkeep nor timed raid: only this test's raids change the resources
        // Setting the UM.um fields also changes SysData, as the later checks on SysData show.
        UM.um.weapon = 100; UM.um.water = 50; UM.um.food = 50;
        // The two raids overlap. The first asks for 10 to 15 weapons, and the second, started 2 s
        // later, asks for 20 to 25.
        UM.um.StartBattleEvent(0);
        float t0 = Time.time;
        Play.Wait(2 / 60f);
        int won = Need();
        Play.Wait(2f); // after the first raid's title has faded in: both share it
        UM.um.StartBattleEvent(0);
        Play.Wait(2 / 60f);
        int lost = Need();
        Assert.InRange(won, 10, 15);
        Assert.InRange(lost, 20, 25);

        while (SysData.weapon == 100 && Time.time - t0 < 50) Play.Wait(1 / 60f);
        Assert.InRange(Time.time - t0, 45f, 48f);
        // The win pays exactly the weapons asked, adds 10 to 29 water and food, and counts as a
        // mission.
        Assert.Equal(100 - won, SysData.weapon);
        Assert.InRange(SysData.water - 50, 10, 29);
        Assert.InRange(SysData.food - 50, 10, 29);
        Assert.Equal("LiMu defeated, we got a lot of material", Label("EventTitle").text);
        Assert.Equal(1, InnerAnalytics.tempInfo.missionCount);

        // Only 5 weapons are left for the second raid, which asks for at least 20. It takes all
        // the weapons and the floor of 30% of each supply: 59 × 0.3 = 17.7 → 17 water, and 99 ×
        // 0.3 = 29.7 → 29 food.
        UM.um.weapon = 5; UM.um.water = 59; UM.um.food = 99;
        Play.Wait(2.5f);
        Assert.Equal(0, SysData.weapon);
        Assert.Equal(59 - 17, SysData.water);
        Assert.Equal(99 - 29, SysData.food);
        Assert.Equal("weapons is not enough, we lost a lot of material", Label("EventTitle").text);
        Assert.Equal("water -17 food -29", Label("EventTimer").text);
        Assert.Equal(1, InnerAnalytics.tempInfo.missedCount);
    }

    [Fact]
    public void SunDriftsToNightfallWhichCallsARaidAndLayersScrollWithTheCamera()
    {
        Play.Level();
        Clear();
        Transform sun = Cam("Sun"), back = Cam("Background"), cloud = Cam("Cloud"), cam = GM.gm.moveTran;
        float sun0 = sun.localPosition.x, back0 = back.localPosition.x, cam0 = cam.position.x;
        Play.Wait(1f);
        // The sun drifts left by 0.4 units of local x per second.
        Assert.Equal(sun0 - 0.4f, sun.localPosition.x, 3);
        Assert.True(cam.position.x > cam0 + 3);
        // The background scrolls back in local x by half the camera's travel, so in the world it
        // moves at half the camera's speed.
        float scroll = -0.5f * (cam.position.x - cam0);
        Assert.InRange(back.localPosition.x - back0, scroll - 0.1f, scroll + 0.1f);

        // A cloud put at x -25.4 is wrapped round within 0.5 s to x 24.5 to 32, with a new y of 3
        // to 8.5.
        cloud.localPosition = new Vector3(-25.4f, 5, 20);
        Play.Wait(0.5f);
        Assert.InRange(cloud.localPosition.x, 24.5f, 32f);
        Assert.InRange(cloud.localPosition.y, 3f, 8.5f);

        Assert.False(GM.gm.IsNight);
        // Moving the sun past -10 starts nightfall: IsNight is set, and the sun jumps to x 10 with
        // y and z kept.
        sun.localPosition = new Vector3(-9.99f, 3, 20);
        Play.Wait(0.1f);
        Assert.True(GM.gm.IsNight);
        Assert.Equal((10f, 3f, 20f), (MathF.Round(sun.localPosition.x), sun.localPosition.y, sun.localPosition.z));   // reflected to the right
        // Hold clears what the road brought meanwhile. Within 1 s the night layer is more than
        // half opaque, and the raid title shows between 4 and 5.5 s after that.
        Hold();
        Play.Wait(1f);
        Assert.True(Cam("Night").GetComponent<SpriteRenderer>().color.a > 0.5f);
        Play.Wait(3f);
        Assert.Equal(0, Label("EventTitle").alpha);
        Play.Wait(1.5f);
        Assert.True(Label("EventTitle").alpha > 0);
    }

    [Fact]
    public void UpkeepTakes10WaterAndFoodEvery15sAndRunningOutLoses()
    {
        Play.Level();
        Hold();
        // Setting UM.um.food also sets SysData.food.
        UM.um.food = 10;
        Play.Wait(12f);
        // Nothing is taken 14 s after the skip. By 17 s, upkeep has taken 10 of each, leaving food
        // at 0, which loses the level.
        Assert.Equal((100, 10), (SysData.water, SysData.food));
        Assert.False(GM.gm.IsDefeat);
        Play.Wait(3f);
        Assert.Equal((90, 0), (SysData.water, SysData.food));
        Assert.True(GM.gm.IsDefeat);
        Assert.Equal("Kuafu died from lack of food in Desert on day 1", Label("DieText").text);

        Play.Level();
        Hold();
        // With both at 10, both reach 0 at once, and the death text names water.
        UM.um.water = 10; UM.um.food = 10;
        Play.Wait(15f);
        Assert.True(GM.gm.IsDefeat);
        Assert.Equal("Kuafu died from lack of water in Desert on day 1", Label("DieText").text);
    }

    [Fact]
    public void HelperButtonsShowEvery15And30sAddRunnersUpTo5AndSpeedAllUpOnceTheGuardIsDismissed()
    {
        Play.Level();
        Hold();
        GameObject add = UI("AddPlayerButton").gameObject, speed = UI("AddSpeedButton").gameObject;
        // The add-runner button shows between 12 and 14 s after the level wait; the speed button
        // stays hidden until later.
        Play.Wait(12f);
        Assert.False(add.activeSelf);
        Play.Wait(2f);
        Assert.True(add.activeSelf);
        Assert.False(speed.activeSelf);
        // While the guard holds, AddPlayer adds nobody.
        Play.Click("AddPlayer");
        Assert.Single(GM.gm.players);

        Play.Click("HideGuard");
        var last = GM.gm.player.transform.position;
        Play.Click("AddPlayer");
        Assert.Equal(2, GM.gm.players.Count);
        Assert.Equal(2, SysData.person);
        // The new runner appears 2 units behind the last runner and 8 units up, and the button is
        // used up.
        Assert.Equal(new Vector3(last.x - 2, 8, 0), GM.gm.players[1].transform.position);
        Assert.False(add.activeSelf);

        Hold();
        // Fifteen seconds later, both buttons are shown.
        Play.Wait(15f);
        Assert.True(add.activeSelf);
        Assert.True(speed.activeSelf);
        Play.Click("HideGuard");
        Play.Click("AddSpeed");
        Assert.All(GM.gm.players, r => Assert.True(r.IsSpeedUp));
        Assert.False(speed.activeSelf);
        // Four more clicks would make 6 runners, but the count stops at 5.
        for (int i = 0; i < 4; i++) Play.Click("AddPlayer");
        Assert.Equal(5, GM.gm.players.Count);
        Assert.Equal(5, SysData.person);
    }

    [Fact]
    public void LosingShowsTheDeathThenVideoRestartsWithSuppliesRetryAndHomeStartAfresh()
    {
        // Water 40, weapon 7 and day 2 let the restart be seen to refill water while keeping
        // weapons and day.
        Play.Level(data: () => { SysData.water = 40; SysData.weapon = 7; SysData.day = 2; });
        Clear();
        var gm = GM.gm;
        Fall(1.2f);
        Assert.True(gm.IsDefeat);
        Assert.True(UI("Black").GetComponent<UISprite>().alpha >= 1);
        Assert.Equal("Kuafu died in ambush in Desert on day 2", Label("DieText").text);
        // The death screen repeats the distance label.
        Assert.Equal(Label("Distance").text, Label("DieDistance").text);
        // Nothing reloads within 0.1 s of this first click: the same GM stays, and AddPlayer and
        // AddSpeed change nothing on the death screen.
        Play.Click("Vedio");
        Play.Click("AddPlayer");
        Play.Click("AddSpeed");
        Play.Wait(0.1f);
        Assert.Same(gm, GM.gm);
        Assert.Single(gm.players);
        Assert.False(gm.player.IsSpeedUp);

        Play.Wait(1.2f);
        // Clicked again later, Vedio reloads scene 2 with a new GM. Water and food are refilled to
        // 100, while weapons and day are kept.
        Play.Click("Vedio");
        Play.Wait(0.1f);
        Assert.NotSame(gm, GM.gm);
        Assert.Equal(2, Scene);
        Assert.Equal((100, 100, 7, 2), (SysData.water, SysData.food, SysData.weapon, SysData.day));
        Assert.Equal("100", Label("Water/WaterLabel").text);
        Assert.Equal("Day 2\nDesert", Label("Title").text);

        Play.Wait(1f);
        Fall(2.5f);
        // Retry goes to scene 1 and starts over with water 100, weapons 0 and day 1.
        Play.Click("Retry");
        Play.Wait(0.1f);
        Assert.Equal(1, Scene);
        Assert.Equal((100, 0, 1), (SysData.water, SysData.weapon, SysData.day));

        Play.Wait(2f);
        Fall(2.5f);
        SysData.water = 30;
        // Home goes to scene 0 and refills water too.
        Play.Click("Home");
        Play.Wait(0.1f);
        Assert.Equal(0, Scene);
        Assert.Equal(100, SysData.water);
    }

    [Fact]
    public void EndMarkerLaunchesTheRunnerAddsADaySavesRecordsAndLeadsToTheNextLevel()
    {
        Play.Level();
        Clear();
        var p = GM.gm.player;
        float y = p.transform.position.y;
        // SceneEnd placed on the runner ends the level at once: IsOver is set, the runner flies up
        // more than 1 unit, and the day becomes 2.
        Put<Transform>("Prefabs/Scenes/SceneEnd", p.transform.position);
        Play.Wait(0.2f);
        Assert.True(GM.gm.IsOver);
        Assert.True(p.IsFly);
        Assert.True(p.transform.position.y > y + 1);
        Assert.Equal(2, SysData.day);
        // The records keep the day reached before the increment and are saved as JSON under
        // "innerAnalyty".
        Assert.Equal(1, InnerAnalytics.analytyInfo.day);
        Assert.Contains("\"day\":1", PlayerPrefs.GetString("innerAnalyty"));
        // Scene 2 stays for 0.7 s, then scene 1 shows briefly, and within 1 s more one of the
        // levels 3 to 8 loads.
        Play.Wait(0.7f);
        Assert.Equal(2, Scene);
        Play.Wait(0.2f);
        Assert.Equal(1, Scene);
        Play.Wait(1f);
        Assert.InRange(Scene, 3, 8);
        // Scene - 2 turns the build index into an index into Language.sceneName, since scene 2 is
        // the first level.
        Assert.Equal("Day 2\n" + Language.sceneName[Scene - 2][0], Label("Title").text);
    }

    [Fact]
    public void ResourcesClampToTheirRangesAndLabelColoursShowTheChange()
    {
        Play.Level();
        foreach (var (name, cap) in new[] { ("Water", 200), ("Food", 200), ("Weapon", 100), ("Wood", 100), ("Rock", 100) })
        {
            // Each resource is set through UM's lower-case property, found by reflection, so
            // clamping and label colour are checked on the same setter the game uses.
            var property = typeof(UM).GetProperty(name.ToLower());
            var label = Label($"{name}/{name}Label");
            void Set(int value, int kept, Color colour)
            {
                property.SetValue(UM.um, value);
                Assert.Equal(kept, (int)property.GetValue(UM.um));
                Assert.Equal($"{kept}", label.text);
                Assert.Equal(colour, label.color);
            }
            // For water, with a cap of 200: 230 → 200 in yellow, then 190 in red, 190 again in
            // white, 195 in green, and -20 → 0 in red.
            Set(cap + 30, cap, Color.yellow);
            Set(cap - 10, cap - 10, Color.red);
            Set(cap - 10, cap - 10, Color.white);
            Set(cap - 5, cap - 5, Color.green);
            Set(-20, 0, Color.red);
        }
        UM.um.person = -3;
        // Person clamps at 0 too, and 6 runners read "120" in yellow.
        Assert.Equal((0, "0"), (SysData.person, Label("Person/PersonLabel").text));
        UM.um.person = 6;
        Assert.Equal((6, "120", Color.yellow), (SysData.person, Label("Person/PersonLabel").text, Label("Person/PersonLabel").color));
        // eventCount is kept within 0 to 5.
        UM.um.eventCount = -1;
        Assert.Equal(0, SysData.eventCount);
        UM.um.eventCount = 9;
        Assert.Equal(5, SysData.eventCount);
    }

    [Fact]
    public void LeadRunsAt6AndAt7WhenSpedUp()
    {
        Play.Level();
        Clear();
        var p = GM.gm.player;
        // Put back every half second onto the same stretch of road, so no gap ends the run.
        float Run(int halves)
        {
            for (int i = 0; i < halves; i++)
            {
                p.transform.position = Road(10) + Vector3.up * 0.05f;
                Play.Wait(0.5f);
            }
            // Only the last half second counts. At 6 units per second the runner goes 3 units from
            // x 10, and at 7 it goes 3.5.
            return p.transform.position.x - 10;
        }
        // Six halves give 3 s to reach full speed before the last one is measured.
        Assert.InRange(Run(6), 2.95f, 3.08f);
        Assert.InRange(p.M_Speed, 5.95f, 6.1f);
        Play.Click("AddSpeed");
        Assert.InRange(Run(8), 3.45f, 3.53f);
        Assert.InRange(p.M_Speed, 6.95f, 7.05f);
    }
}
