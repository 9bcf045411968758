/*
 * Drives the title screen and the loading scene by resetting the game with Play.Fresh, advancing
 * time with Play.Wait and sending clicks by object name, then reading widget, audio, skybox, fog
 * and scene state found through Host.SceneObjects. The helper properties look objects up by name
 * on every read, so they see whatever scene is current. WithLang sets LANG only around startup,
 * and the asserts after it read the state that startup left. The last test instead runs
 * Example.dll twice as a child process, with both runs sharing one preferences file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TitleTests
{
    /// <summary>
    /// Takes the first scene object whose name matches exactly; First throws when none matches, and
    /// that is how a missing object fails a test.
    /// </summary>
    static T Get<T>(string name) => Host.SceneObjects().First(g => g.name == name).GetComponent<T>();
    /// <summary>
    /// The tests expect build index 0 for the title, 1 for loading and 2 for the first level.
    /// </summary>
    static int Scene => SceneManager.GetActiveScene().buildIndex;
    /// <summary>
    /// activeSelf reads the button's own flag and ignores its parents, so it stays true even while
    /// the menu is faded out.
    /// </summary>
    static bool SkipShown => Get<UIWidget>("MainMenu").transform.Find("SkipButton").gameObject.activeSelf;
    static AudioSource Music => AM.GetAudio("BackgrandAudio");

    static void WithLang(string lang, Action body)
    {
        // The old value may be null, and restoring null removes the variable again.
        string old = Environment.GetEnvironmentVariable("LANG");
        Environment.SetEnvironmentVariable("LANG", lang);
        // The finally block restores LANG even when an assert inside the body throws, so one
        // test's language does not leak into the next.
        try { body(); } finally { Environment.SetEnvironmentVariable("LANG", old); }
    }

    [Fact]
    public void StartUpTypesStoryOnFirstLaunchAndSkipsItOnceGuided() => WithLang("en_US.UTF-8", () =>
    {
        // Fresh without an argument is the first-launch path, where the story is typed out.
        Play.Fresh();
        Play.Wait(1 / 60f);
        Assert.Equal("Music Sound Sound Sound Sound", string.Join(" ", new[] { "BackgrandAudio", "UiAudio", "PlayerAudio", "MonsterAudio", "SceneAudio" }.Select(n => AM.apDic[n].type)));
        Assert.True(Music.isPlaying && Music.loop);
        Assert.Equal("Musics/MenuMusic", Music.clip.name);
        // Exposure 0 and menu alpha 0 mean the screen starts dark and the menu starts hidden.
        Assert.Equal(0, Camera.main.GetComponent<Skybox>().material.GetFloat("_Exposure"));
        Assert.Equal(0, Get<UIWidget>("MainMenu").alpha);
        // The stored story holds literal backslash-n pairs, which are turned into real newlines
        // before comparing.
        string story = Language.gameStory[0].Replace(@"\n", "\n");
        Play.Wait(5);
        string shown = Get<UILabel>("Story").text;
        Assert.InRange(shown.Length, 70, 80);
        // Assert.StartsWith takes the expected prefix first, so this checks that the shown text is
        // a prefix of the full story.
        Assert.StartsWith(shown, story);
        Play.Click("StartAnim");            // the menu does not answer yet
        Assert.True(Music.isPlaying);
        // After 15 seconds in total the whole story is shown; 5 seconds later the menu has faded
        // in and answers clicks.
        Play.Wait(10);
        Assert.Equal(story, Get<UILabel>("Story").text);
        Play.Wait(5);
        Assert.True(Get<UIWidget>("MainMenu").alpha >= 1);
        Play.Click("StartAnim");
        Assert.False(Music.isPlaying);
        // On a first launch the skip button is still hidden after StartAnim.
        Assert.False(SkipShown);

        // At 8 characters per second, one second gives 8 characters, and 7 is also accepted to
        // allow a frame of rounding; gameStory[1] is the second language's story.
        WithLang("zh_CN.UTF-8", () => { Play.Fresh(); Play.Wait(1); });
        Assert.Equal(8, Get<TypewriterEffect>("Story").charsPerSecond);
        Assert.InRange(Get<UILabel>("Story").text.Length, 7, 8);
        Assert.StartsWith(Get<UILabel>("Story").text, Language.gameStory[1]);

        // With Fresh(true) the story stays blank and transparent, the menu answers after 3
        // seconds, and the skip button appears.
        Play.Fresh(true);
        Play.Wait(1 / 60f);
        Assert.Equal(0, Get<UILabel>("Story").alpha);
        Assert.Equal("", Get<UILabel>("Story").text);
        Play.Wait(3);
        Assert.True(Get<UIWidget>("MainMenu").alpha >= 1);
        Play.Click("StartAnim");
        Assert.True(SkipShown);

        Play.Fresh(true);
        Play.Wait(1 / 60f);
        PlayerPrefs.SetInt("MusicOpen", 0);
        PlayerPrefs.SetInt("SoundOpen", 0);
        // Music is stopped before booting again, so the last assert shows that Boot does not
        // restart music once the saved music flag is 0.
        Music.Stop();
        Program.Boot();
        Play.Wait(1 / 60f);
        Assert.Equal("MusicShut", Get<UIButton>("MusicButton").normalSprite);
        Assert.Equal("SoundShut", Get<UISprite>("SoundButton").spriteName);
        Assert.False(Music.isPlaying);
    });

    [Fact]
    public void StartPlaysIntroOnceThenLoadsLoadingSceneAndSkipLoadsItAtOnce()
    {
        Play.Fresh(true);
        Play.Wait(3);
        // Both channels are stopped, so the clip names read after the click come from the click
        // itself.
        AM.GetAudio("UiAudio").Stop();
        AM.GetAudio("SceneAudio").Stop();
        // Fog colour before the intro is the baseline for the two fog asserts.
        Color min = RenderSettings.fogColor;
        Play.Click("StartAnim");
        Assert.Equal("Musics/BtnClick", AM.GetAudio("UiAudio").clip.name);
        Assert.Equal("Musics/GameStart", AM.GetAudio("SceneAudio").clip.name);
        Assert.False(Music.isPlaying);
        Play.Wait(1);
        // After one second, exposure is about halfway while fog red is unchanged, so exposure
        // ramps before fog does.
        Assert.InRange(Camera.main.GetComponent<Skybox>().material.GetFloat("_Exposure"), 0.4f, 0.6f);
        Assert.Equal(min.r, RenderSettings.fogColor.r);
        Play.Click("StartAnim");            // a second press must not restart the intro
        Play.Wait(1.5f);
        // After 2.5 seconds, exposure is full and fog red has risen by 0.1 to 0.4, yet the scene
        // is still 0; by 3 seconds it is 1.
        Assert.Equal(1, Camera.main.GetComponent<Skybox>().material.GetFloat("_Exposure"));
        Assert.InRange(RenderSettings.fogColor.r, min.r + 0.1f, min.r + 0.4f);
        Assert.True(Get<Animation>("Hero").IsPlaying("Run"));
        Assert.True(Get<Animation>("Hero").transform.position.z > 5);
        Assert.Equal(0, Scene);
        Play.Wait(0.5f);
        Assert.Equal(1, Scene);
        Assert.True(Music.isPlaying);
        Assert.Equal("Musics/GameMusic", Music.clip.name);

        // SkipToNext at 0.1 seconds loads scene 1 within one frame and plays no game-start sound.
        Play.Fresh(true);
        Play.Wait(0.1f);
        Play.Click("SkipToNext");
        Play.Wait(1 / 60f);
        Assert.Equal(1, Scene);
        Assert.False(AM.GetAudio("SceneAudio").isPlaying);
    }

    [Fact]
    public void MusicAndSoundTogglesAreSavedAndMuteChannelsOnceMenuAnswers()
    {
        Play.Fresh(true);
        Play.Wait(0.5f);
        Play.Click("SetMusic");             // ignored until the menu answers
        Play.Click("SetSound");
        Assert.Equal("MusicOpen", Get<UISprite>("MusicButton").spriteName);
        Assert.Equal(1, PlayerPrefs.GetInt("MusicOpen"));
        // 0.5 plus 2.5 seconds is when the menu starts answering.
        Play.Wait(2.5f);
        Play.Click("SetMusic");
        Assert.Equal("MusicShut", Get<UIButton>("MusicButton").normalSprite);
        Assert.Equal(0, PlayerPrefs.GetInt("MusicOpen"));
        Assert.False(Music.isPlaying);
        // While music is off, a play request on that channel neither plays nor swaps the clip.
        AM.Play("BackgrandAudio", "Musics/Other", true);
        Assert.False(Music.isPlaying);
        Assert.Equal("Musics/MenuMusic", Music.clip.name);
        Play.Click("SetMusic");
        Assert.Equal("MusicOpen", Get<UISprite>("MusicButton").spriteName);
        Assert.Equal(1, PlayerPrefs.GetInt("MusicOpen"));
        Assert.True(Music.isPlaying);

        var ui = AM.GetAudio("UiAudio");
        ui.Stop();
        Play.Click("SetSound");
        Assert.Equal("SoundShut", Get<UISprite>("SoundButton").spriteName);
        Assert.Equal(0, PlayerPrefs.GetInt("SoundOpen"));
        // The sound flag gates playback on the UI channel in the same way.
        AM.Play("UiAudio", "Musics/BtnClick");
        Assert.False(ui.isPlaying);
        Play.Click("SetSound");
        Assert.Equal("SoundOpen", Get<UIButton>("SoundButton").normalSprite);
        AM.Play("UiAudio", "Musics/BtnClick");
        Assert.True(ui.isPlaying);
    }

    [Fact]
    public void HelpBlocksTheMenuUntilClosed()
    {
        Play.Fresh(true);
        Play.Wait(3);
        Play.Click("ShowHelp");
        // While Help is shown, menu clicks have no effect; ShutHelp removes the Help object rather
        // than hiding it.
        Assert.Equal(1, Get<UISprite>("Help").alpha);
        Play.Click("SetMusic");
        Play.Click("StartAnim");
        Assert.Equal("MusicOpen", Get<UISprite>("MusicButton").spriteName);
        Assert.True(Music.isPlaying);
        Play.Click("ShutHelp");
        Assert.DoesNotContain(Host.SceneObjects(), g => g.name == "Help");
        Play.Click("SetMusic");
        Assert.Equal("MusicShut", Get<UISprite>("MusicButton").spriteName);
    }

    [Fact]
    public void AchievementTagsFollowRecordThresholds()
    {
        Play.Fresh(true);
        Play.Wait(3);
        // Each case pairs a record with the expected Tag flags of Item1 to Item13 in order; the
        // third case expects no tag at all.
        var cases = new[]
        {
            (new InnerAnalytics.AnalytyInfo { distance = 1500, missionCount = 1, playerCount = 5, distanceWithOutPlayer = 500, withOutSpeedUp = 1, day = 3 },
             "1100011010110"),
            (new InnerAnalytics.AnalytyInfo { distance = 1800, missedCount = 5, missionCount = 10, playerCount = 10, distanceWithOutPlayer = 1000, day = 5 },
             "1111101111011"),
            (new InnerAnalytics.AnalytyInfo { distance = 299, missedCount = 4, missionCount = 9, playerCount = 4, distanceWithOutPlayer = 499, day = 2 },
             "0000000000000"),
        };
        foreach (var (info, tags) in cases)
        {
            InnerAnalytics.analytyInfo = info;
            Play.Click("ShowAchieve");
            Play.Click("SetMusic");         // blocked while open
            Assert.Equal("MusicOpen", Get<UISprite>("MusicButton").spriteName);
            var content = Get<UISprite>("Achieve").transform.Find("Content");
            // Builds a 13-character string with "1" for each active Tag, so the whole row is
            // compared at once.
            Assert.Equal(tags, string.Concat(Enumerable.Range(1, 13).Select(i => content.Find($"Item{i}/Tag").gameObject.activeSelf ? "1" : "0")));
            Play.Click("ShutAchieve");
            Assert.DoesNotContain(Host.SceneObjects(), g => g.name == "Achieve");
        }
        // Once every panel is closed, SetMusic takes effect again.
        Play.Click("SetMusic");
        Assert.Equal("MusicShut", Get<UISprite>("MusicButton").spriteName);
    }

    [Fact]
    public void LanguageSetShowsTheEntryForTheLanguage()
    {
        // LANG variants other than zh_CN and en_US are used, and each is expected to show the
        // Chinese or English entry.
        WithLang("zh_TW.UTF-8", () => { Play.Fresh(); Play.Wait(1 / 60f); });
        Assert.Equal("开始", Get<UILabel>("StartLabel").text);
        WithLang("en_GB.UTF-8", () => { Play.Fresh(); Play.Wait(1 / 60f); });
        Assert.Equal("Start", Get<UILabel>("StartLabel").text);
    }

    [Fact]
    public void LoadingSceneJumpsHeroThenLoadsLevelTwo()
    {
        Play.Fresh(true);
        Play.Wait(0.1f);
        Play.Click("SkipToNext");
        // Two frames after the skip, scene 1 is active and the hero is jumping; within 0.3 seconds
        // it falls more than 5 units, and level 2 loads 0.5 seconds later.
        Play.Wait(2 / 60f);
        Assert.Equal(1, Scene);
        var hero = Get<Animation>("Hero");
        Assert.True(hero.IsPlaying("Jump"));
        float y = hero.transform.position.y;
        Play.Wait(0.3f);
        Assert.True(hero.transform.position.y < y - 5);
        Assert.Equal(1, Scene);
        Play.Wait(0.5f);
        Assert.Equal(2, Scene);
    }

    [Fact]
    public void NextSceneIsTwoThenTheSixOthersWithoutRepeatRefilledWhenEmpty()
    {
        // Restore resets SysData before and after, so the draw order does not carry over into
        // other tests.
        SysData.Restore();
        var orders = new System.Collections.Generic.HashSet<string>();
        for (int round = 0; round < 20; round++)
        {
            // Every round of seven calls yields 2 first and then 3 to 8 once each; over 20 rounds,
            // more than one order must appear.
            Assert.Equal(2, SysData.GetNextScene());
            var rest = Enumerable.Range(0, 6).Select(_ => SysData.GetNextScene()).ToList();
            Assert.Equal(new[] { 3, 4, 5, 6, 7, 8 }, rest.OrderBy(s => s));
            orders.Add(string.Join(",", rest));
        }
        Assert.True(orders.Count > 1);
        SysData.Restore();
    }

    static string RunExample(string prefs, string input)
    {
        // Runs Example.dll from the test assembly's folder, pointing PLAYERPREFS at the shared
        // file and fixing the language to English.
        var start = new ProcessStartInfo("dotnet", Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "Example.dll"))
        { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        start.Environment["PLAYERPREFS"] = prefs;
        start.Environment["LANG"] = "en_US.UTF-8";
        using var process = Process.Start(start);
        process.StandardInput.Write(input);
        // Closing stdin gives the child end of input after the script.
        process.StandardInput.Close();
        // Reading all output before WaitForExit keeps a full output pipe from blocking the child;
        // the wait is capped at 60 seconds.
        string output = process.StandardOutput.ReadToEnd();
        Assert.True(process.WaitForExit(60000));
        return output;
    }

    [Fact]
    public void GuideSavedByOneRunIsReadBackByTheNextAndBackKeyLeaves()
    {
        // A unique temp file keeps parallel runs from sharing saved state.
        string prefs = Path.Combine(Path.GetTempPath(), $"runner-test-{Guid.NewGuid():N}.json");
        // The first run is a first launch, so the story is being typed at 0.5 seconds.
        string first = RunExample(prefs, "wait 0.5\nshow\nclick SkipToNext\nwait 3\nclick HideGuard\nquit\n");
        Assert.Contains("Story: In anci", first);
        string second = RunExample(prefs, "wait 1\nshow\nwait 2.5\nclick StartAnim\nwait 3\nshow\nwait 1\nkey Escape\nwait 0.1\nshow\n");
        // Each show prints "scene " followed by the index, so splitting on it counts the shows and
        // starts each piece with its scene number.
        string[] shows = second.Split("scene ").Skip(1).ToArray();
        Assert.Equal(2, shows.Length);      // the back key left before the third show
        Assert.StartsWith("0,", shows[0]);
        // The second run reads the saved guide, so its story is blank and StartAnim is answered.
        Assert.Contains("Story: \n", shows[0]);
        Assert.StartsWith("1,", shows[1]);  // the guided menu answered StartAnim
        Assert.Contains("[ads] exit", second);
        File.Delete(prefs);
    }
}
