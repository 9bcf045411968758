using System;
using System.IO;
using Example;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game the way the example does, each time with saved settings of its own.</summary>
static class Play
{
    /// <summary>A fresh start at the title scene: no saved settings, start-up data, no records.</summary>
    public static void Fresh(bool guided = false)
    {
        string prefs = Path.Combine(Path.GetTempPath(), $"runner-test-{Guid.NewGuid():N}.json");
        Environment.SetEnvironmentVariable("PLAYERPREFS", prefs);
        if (guided) PlayerPrefs.SetInt("IsGuided", 1);
        SysData.Restore();
        InnerAnalytics.analytyInfo = new InnerAnalytics.AnalytyInfo();
        InnerAnalytics.ClearTempInfo();
        Time.timeScale = 1;
        Program.Boot();
    }

    /// <summary>A start in English that skips to the first level (scene 2) and waits for the black to
    /// fade; data sets SysData before the level loads.</summary>
    public static void Level(bool guided = true, Action data = null, float wait = 2f)
    {
        Environment.SetEnvironmentVariable("LANG", "C.UTF-8");
        Fresh(guided);
        data?.Invoke();
        Program.Wait(0.1f);
        Click("SkipToNext");
        Program.Wait(wait);
    }

    public static void Wait(float seconds) => Program.Wait(seconds);

    public static void Click(string name)
    {
        if (!Program.Click(name)) throw new InvalidOperationException("no script has " + name);
    }
}
