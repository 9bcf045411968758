/*
 * Counts the current run in tempInfo and keeps records in analytyInfo, which is saved as JSON
 * under one PlayerPrefs key. The static constructor loads the saved record or starts an empty one,
 * and creates a fresh run. The Add methods bump run counters. AnalytyOnGameOver folds the run into
 * the record through the Update methods and saves it, and ClearTempInfo starts the next run.
 * Distance, missions, players and day keep a maximum, missedCount takes the latest run, and
 * withOutSpeedUp is a flag that stays at 1 once set.
 */
using System;
using ASCSDK;
using UnityEngine;

public static class InnerAnalytics
{
    public static AnalytyInfo analytyInfo;
    public static AnalytyInfo tempInfo;
    const string keyForPrefs = "innerAnalyty";

    public enum AchieveType
    {
        DISTANCE,
        MISSION,
        NOMISSTASK,
        PLAYER,
        DISNOPLAYER,
        NOSPEEDUP,
        MAXDAY
    };

    [Serializable]
    public class AnalytyInfo
    {
        [SerializeField]
        public int distance;
        [SerializeField]
        public int distanceWithOutPlayer;
        [SerializeField]
        public int missionCount;
        [SerializeField]
        public int missedCount;
        [SerializeField]
        public int playerCount;
        [SerializeField]
        public int speedUpCount;
        [SerializeField]
        public int day;
        [SerializeField]
        public int withOutSpeedUp;
    }



    /// <summary>
    /// Runs on first use of the class. Fields absent from the saved JSON stay at 0 after FromJson.
    /// </summary>
    static InnerAnalytics()
    {
        tempInfo = new AnalytyInfo();
        if (PlayerPrefs.HasKey(keyForPrefs))
        {
            string strJson = PlayerPrefs.GetString(keyForPrefs);
            analytyInfo = JsonUtility.FromJson<AnalytyInfo>(strJson);
        }
        else
        {
            analytyInfo = new AnalytyInfo();
        }
    }

    /// <summary>
    /// PlayerPrefs.Save writes to disk immediately; the method returns the JSON it stored.
    /// </summary>
    public static string Save()
    {
        string json = JsonUtility.ToJson(analytyInfo);
        PlayerPrefs.SetString(keyForPrefs, json);
        PlayerPrefs.Save();
        return json;
    }

    public static int AddMissionCount()
    {
        // The prefix increment returns the new count, so the first call in a run gives 1.
        return ++tempInfo.missionCount;
    }

    public static int AddPlayerCount()
    {
        return ++tempInfo.playerCount;
    }

    public static int AddSpeedUpCount()
    {
        return ++tempInfo.speedUpCount;
    }


    public static int AddDay()
    {
        return ++tempInfo.day;
    }

    public static int AddDistance()
    {
        return ++tempInfo.distance;
    }

    public static int AddMissedCount()
    {
        return ++tempInfo.missedCount;
    }

    public static void AnalytyOnGameOver()
    {
        // Each Update call reads only tempInfo and its own record field, so their order does not
        // change the result. Save runs last so the JSON holds all of them.
        UpdateDay();
        UpdateDistance();
        UpdateMissionCount();
        UpdatePlayerCount();
        UpdateWithOutSpeedUp();
        UpdateMissedCount();
        UpdateDistanceWithOutPlayer();
        Save();
    }

    public static void ClearTempInfo()
    {
        // A new object is assigned, so any earlier reference to tempInfo still sees the old
        // counts.
        tempInfo = new AnalytyInfo();
    }

    public static int UpdateDistance()
    {
        // With a record of 120, a run of 150 sets and returns 150, while a run of 90 returns 120.
        if (analytyInfo.distance < tempInfo.distance)
        {
            analytyInfo.distance = tempInfo.distance;
            return tempInfo.distance;
        }
        return analytyInfo.distance;
    }

    public static int UpdateMissionCount()
    {
        if (analytyInfo.missionCount < tempInfo.missionCount)
        {
            analytyInfo.missionCount = tempInfo.missionCount;
            return tempInfo.missionCount;
        }
        return analytyInfo.missionCount;
    }

    public static int UpdatePlayerCount()
    {
        if (analytyInfo.playerCount < tempInfo.playerCount)
        {
            analytyInfo.playerCount = tempInfo.playerCount;
            return tempInfo.playerCount;
        }
        return analytyInfo.playerCount;
    }

    public static int UpdateDay()
    {
        if (analytyInfo.day < tempInfo.day)
        {
            analytyInfo.day = tempInfo.day;
            return tempInfo.day;
        }
        return analytyInfo.day;
    }

    public static int UpdateWithOutSpeedUp()
    {
        if (analytyInfo.withOutSpeedUp == 1)
            return 1;

        // The flag becomes 1 at the first game over whose run used no speed-ups. It returns 0 only
        // until such a run happens.
        if (tempInfo.speedUpCount < 1)
        {
            analytyInfo.withOutSpeedUp = 1;
            return 1;
        }
        return 0;
    }

    public static int UpdateDistanceWithOutPlayer()
    {
        // First, the run must exceed the stored distance. With 80 stored, a 100 run with
        // playerCount 0 records 100, while the same run with playerCount 2 leaves 80.
        if (analytyInfo.distanceWithOutPlayer >= tempInfo.distance)
            return analytyInfo.distanceWithOutPlayer;
        // Only a run in which no runner was added counts.
        if (tempInfo.playerCount >= 1)
            return analytyInfo.distanceWithOutPlayer;

        analytyInfo.distanceWithOutPlayer = tempInfo.distance;
        return tempInfo.distance;

    }

    public static int UpdateMissedCount()
    {
        // This is not a maximum: the record takes this run's misses, and a run with none resets it
        // to 0.
        if (tempInfo.missedCount >= 1)
            analytyInfo.missedCount = tempInfo.missedCount;
        else
            analytyInfo.missedCount = 0;
        return analytyInfo.missedCount;
    }
}
