/*
 * Holds asset paths and localized text tables as static members of structs that carry no instance
 * state. Each language table uses index 0 for English and index 1 for Chinese, the two values
 * CheckLanguageId returns. Strings containing {0}, {1} and so on are string.Format templates.
 */
using UnityEngine;

public struct Prefabs
{
    /// <summary>
    /// These names fill the {0} in traps, giving paths such as Prefabs/Traps/Wolf.
    /// </summary>
    public static string[] allTrapName = new string[] { "Wolf", "Crow" };
    public static string[] forTrapName = new string[] { "Wolf" };

    /// <summary>
    /// Constants without braces are complete paths; those with {0} need string.Format first.
    /// </summary>
    public const string player = "AnimsSpine/Ain_play/Baked/Ain_Player";
    public const string boss = "AnimsSpine/Ain_boss/Baked/Ain_boss";
    public const string traps = "Prefabs/Traps/{0}";
    public const string hunter = "Prefabs/Traps/Hunter";
    public const string javelin = "Prefabs/Traps/Javelin";
    public const string sceneEnd = "Prefabs/Scenes/SceneEnd";

    /// <summary>
    /// The argument is appended straight to the name, so upItem with 2 yields
    /// Prefabs/Items/Block12.
    /// </summary>
    public const string botton = "Prefabs/Items/Botton{0}";
    public const string subItem = "Prefabs/Items/SubItem";
    public const string grass = "Prefabs/Scenes/Grass";
    public const string upItem = "Prefabs/Items/Block1{0}";
    public const string downItem = "Prefabs/Items/Block0{0}";

}

public struct Textures
{
    /// <summary>
    /// Nine names in a fixed order; itemTexture with one of them gives a path such as
    /// Sprites/Items/Coin.
    /// </summary>
    public static string[] itemName = new string[] { "Default", "Coin", "Botton",
        "Water", "Rock", "Wood", "Weapon", "Bone", "Food"};

    public const string point = "Sprites/Items/Point";
    public const string itemAdd = "Sprites/Items/ItemAdd";
    public const string speedUp = "Sprites/Items/SpeedUp";
    public const string itemTexture = "Sprites/Items/{0}";
}

public struct Language
{
    public static string[] gameStory = new string[] { 
        "In ancient China there was a huge war, which led to the tribal unity and the migration of a small tribe.\nKua Fu, the king of this small tribe, led his people to the west, as if chasing the sun's trajectory.",
        "黄帝败蚩尤于涿鹿,尽伏其众\n唯夸父拒降,举族逃匿\n帝使应龙截其水脉,力牧扰其行止\n百兽伏于前,常先逐于后,驱之于大荒\n夸父不卑,且战且退,逐日而奔" };

    /// <summary>
    /// In the death messages {0} is the place and {1} the day, as the English text reads.
    /// </summary>
    public static string[] dieByWater = new string[] { 
        "Kuafu died from lack of water in {0} on day {1}",
        "夸父逐日未逮  渴而不得饮\n举族亡于{0}  历时{1}日" };

    public static string[] dieByFood = new string[] {
        "Kuafu died from lack of food in {0} on day {1}",
        "夸父逐日未逮  饥而不得食\n举族亡于{0}  历时{1}日" };

    public static string[] dieByPerson = new string[] {
        "Kuafu died in ambush in {0} on day {1}",
        "夸父逐日未逮  误入埋伏\n举族亡于{0}  历时{1}日" };

    public static string[] sceneTitle = new string[] {
        "Day {0}\n{1}",
        "第{0}日\n{1}" };

    /// <summary>
    /// This table is jagged: the outer index picks one of seven scenes and the inner index picks
    /// the language.
    /// </summary>
    public static string[][] sceneName = new string[][] { 
        new string[] { "Desert", "荒漠" },
        new string[] { "Field", "沃野" },
        new string[] { "Timetree", "苍梧" },
        new string[] { "Snowland", "雪原" },
        new string[] { "Wetland", "大泽" },
        new string[] { "Forest", "绿林" },
        new string[] { "West", "禺谷" } };

    public static string[] eventTitle = new string[] { "{0} attacks, we need {1} sets of {2}", "{0}领兵来袭,部落急需{1}组{2}" };
    /// <summary>
    /// Outer index 0 is the victory message and 1 the shortage message; the inner index is the
    /// language.
    /// </summary>
    public static string[][] eventResult = new string[][] { new string[] { "{0} defeated, we got a lot of material", "击退{0},部落俘获大量物资" }, new string[] { "{0} is not enough, we lost a lot of material", "{0}不足,部落损失大量物资" } };
    /// <summary>
    /// Here the index is the outcome, not the language: entry 0 adds amounts and entry 1 subtracts
    /// them, in the same order as eventResult.
    /// </summary>
    public static string[] eventReward = new string[] { "{0} +{1} {2} +{3}", "{0} -{1} {2} -{3}" };
    public static string[][] eventEnemy = new string[][] { new string[] { "LiMu", "力牧" }, new string[] { "YingLong", "应龙" }, new string[] { "ChangXian", "常先" } };
    public static string[][] eventRes = new string[][] { new string[] { "person", "人口" }, new string[] { "water", "水源" }, new string[] { "food", "食物" }, new string[] { "weapons", "武器" }, new string[] { "woods", "木材" }, new string[] { "rocks", "石块" }, new string[] { "horns", "号角" } };
    public static string[] eventTimer = new string[] { "Remaining time {0}s", "剩余时间  {0}s" };
}
