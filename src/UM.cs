/*
 * Runs the level's HUD and resource rules. Properties wrap the SysData counters, clamping each
 * value and tinting its label yellow at the cap, green on a rise, red on a drop and white when
 * unchanged. Start loads a snapshot into those properties and launches coroutines that drain water
 * and food, re-show the add buttons, update distance and run a timed battle event. UM.um is set in
 * Awake, and defeat fades to a death screen whose buttons are gated by canClick.
 */
using UnityEngine;
using System.Collections;
using DataType = SysData.DataType;

#region DataManager
public class UM : MonoBehaviour
{
    public static UM um;
    //----------数据-----------
    [SerializeField]
    UISprite black;
    [SerializeField]
    UISprite personSpr;
    [SerializeField]
    UISprite waterSpr;
    [SerializeField]
    UISprite foodSpr;
    [SerializeField]
    UISprite weaponSpr;
    [SerializeField]
    UISprite woodSpr;
    [SerializeField]
    UISprite rockSpr;
    [SerializeField]
    UISprite boneSpr;
    [SerializeField]
    UIWidget dieUiBtn;
    [SerializeField]
    UIWidget guardUiWid;
    [SerializeField]
    UILabel dieLabel;
    [SerializeField]
    UILabel sceneTitle;
    [SerializeField]
    UILabel eventTitle;
    [SerializeField]
    UILabel eventTimer;
    [SerializeField]
    UILabel mainDistanceLabel;
    [SerializeField]
    UILabel dieDistanceLabel;
    [SerializeField]
    GameObject addPlayerBtn;
    [SerializeField]
    GameObject addSpeedBtn;
    /// <summary>
    /// Set only once the death screen is up or by OnFail. Home, Retry and Vedio clear it first, so
    /// a second click does nothing.
    /// </summary>
    bool canClick = false;
    public int distance = 0;
    public int[] dataCopy;
    /// <summary>
    /// Property
    /// </summary>
    #region Property
    //-----Person-----
    public int person
    {
        get { return SysData.person; }
        set
        {
            // Colour is chosen against the old SysData value before it is overwritten: person 3
            // set to 4 shows green, and any value of 5 or more shows yellow.
            if (value >= 5)
                personSpr.GetComponentInChildren<UILabel>().color = Color.yellow;
            else if (SysData.person < value)
                personSpr.GetComponentInChildren<UILabel>().color = Color.green;
            else if (SysData.person > value)
                personSpr.GetComponentInChildren<UILabel>().color = Color.red;
            else personSpr.GetComponentInChildren<UILabel>().color = Color.white;
            SysData.person = value < 0 ? 0 : value;
            // Displays person times 20, so 4 shows as 80; only the lower bound is clamped.
            personSpr.GetComponentInChildren<UILabel>().text = $"{SysData.person * 20}";
        }
    }
    //----Water-----
    public int water
    {
        get { return SysData.water; }
        set
        {
            // Set to 250 from 190, the label turns yellow and 200 is stored; set to 40 from 50, it
            // turns red.
            if (value >= 200)
                waterSpr.GetComponentInChildren<UILabel>().color = Color.yellow;
            else if (SysData.water < value)
                waterSpr.GetComponentInChildren<UILabel>().color = Color.green;
            else if (SysData.water > value)
                waterSpr.GetComponentInChildren<UILabel>().color = Color.red;
            else waterSpr.GetComponentInChildren<UILabel>().color = Color.white;
            SysData.water = value < 0 ? 0 : value > 200 ? 200 : value;
            waterSpr.GetComponentInChildren<UILabel>().text = $"{SysData.water}";
        }
    }
    //-----Food-----
    public int food
    {
        get { return SysData.food; }
        set
        {
            if (value >= 200)
                foodSpr.GetComponentInChildren<UILabel>().color = Color.yellow;
            else if (SysData.food < value)
                foodSpr.GetComponentInChildren<UILabel>().color = Color.green;
            else if (SysData.food > value)
                foodSpr.GetComponentInChildren<UILabel>().color = Color.red;
            else foodSpr.GetComponentInChildren<UILabel>().color = Color.white;
            SysData.food = value < 0 ? 0 : value > 200 ? 200 : value;
            foodSpr.GetComponentInChildren<UILabel>().text = $"{SysData.food}";
        }
    }
    //----Weapon-----

    public int weapon
    {
        get { return SysData.weapon; }
        set
        {
            // Weapon, wood and rock cap at 100 rather than 200.
            if (value >= 100)
                weaponSpr.GetComponentInChildren<UILabel>().color = Color.yellow;
            else if (SysData.weapon < value)
                weaponSpr.GetComponentInChildren<UILabel>().color = Color.green;
            else if (SysData.weapon > value)
                weaponSpr.GetComponentInChildren<UILabel>().color = Color.red;
            else weaponSpr.GetComponentInChildren<UILabel>().color = Color.white;
            SysData.weapon = value < 0 ? 0 : value > 100 ? 100 : value;
            weaponSpr.GetComponentInChildren<UILabel>().text = $"{SysData.weapon}";
        }
    }
    //----Wood-----
    public int wood
    {
        get { return SysData.wood; }
        set
        {
            if (value >= 100)
                woodSpr.GetComponentInChildren<UILabel>().color = Color.yellow;
            else if (SysData.wood < value)
                woodSpr.GetComponentInChildren<UILabel>().color = Color.green;
            else if (SysData.wood > value)
                woodSpr.GetComponentInChildren<UILabel>().color = Color.red;
            else woodSpr.GetComponentInChildren<UILabel>().color = Color.white;
            SysData.wood = value < 0 ? 0 : value > 100 ? 100 : value;
            woodSpr.GetComponentInChildren<UILabel>().text = $"{SysData.wood}";
        }
    }
    //-----Rock-----
    public int rock
    {
        get { return SysData.rock; }
        set
        {
            if (value >= 100)
                rockSpr.GetComponentInChildren<UILabel>().color = Color.yellow;
            else if (SysData.rock < value)
                rockSpr.GetComponentInChildren<UILabel>().color = Color.green;
            else if (SysData.rock > value)
                rockSpr.GetComponentInChildren<UILabel>().color = Color.red;
            else rockSpr.GetComponentInChildren<UILabel>().color = Color.white;
            SysData.rock = value < 0 ? 0 : value > 100 ? 100 : value;
            rockSpr.GetComponentInChildren<UILabel>().text = $"{SysData.rock}";
        }
    }
    //-----Bone-----
    public int bone
    {
        get { return SysData.bone; }
        set
        {
            boneSpr.gameObject.SetActive(false);
        }
    }
    public int eventCount
    {
        get { return SysData.eventCount; }
        set
        {
            // Clamped to 0..5, which caps a battle demand at 5 * 10 + 5 = 55.
            SysData.eventCount = value < 0 ? 0 : value > 5 ? 5 : value;
        }
    }
    #endregion
    private void Awake()
    {
        // Set in Awake so UM.um is ready before any component's Start runs.
        um = GetComponent<UM>();
    }
    // Use this for initialization
    void Start()
    {
        // Pushes the SysData snapshot through the setters so every label gets its initial text and
        // colour.
        DataCopy(true);
        eventTitle.alpha = 0;
        eventTimer.alpha = 0;
        dieUiBtn.alpha = 0;
        addPlayerBtn.SetActive(false);
        addSpeedBtn.SetActive(false);
        // When SysData.isGuard is false, fading in from black also pauses the game until
        // HideGuard.
        StartBlackBGFade(false);
        StartBattleEvent(15.0f);
        StartDataCostBySecond();
        StartCoroutine(ShowAddPlayerButton());
        StartCoroutine(ShowAddSpeedButton());
        StartCoroutine(UpdateDistance());
        // Scene names are indexed by GetLoadSceneId minus 2, so an id of 2 picks entry 0.
        sceneTitle.text = string.Format(Language.sceneTitle[SysData.languageId],
            SysData.day,
            Language.sceneName[this.gameObject.GetLoadSceneId() - 2][SysData.languageId]
            );
        // Turns the two-character sequence backslash-n from the text table into real line breaks.
        sceneTitle.text = sceneTitle.text.Replace("\\n", "\n");
    }
    void DataCopy(bool fromData = false)
    {
        if (fromData)
        {
            // dataCopy is a snapshot, since SysData.dataArr builds a new array on each read; DataReward
            // later reads from it. Order: person, water, food, weapon, wood, rock, bone, eventCount.
            dataCopy = SysData.dataArr;
        }
        person = dataCopy[0];
        water = dataCopy[1];
        food = dataCopy[2];
        weapon = dataCopy[3];
        wood = dataCopy[4];
        rock = dataCopy[5];
        bone = dataCopy[6];
        eventCount = dataCopy[7];
    }
    /// <summary>
    /// Restores the start-of-level snapshot with floors: water and food at least 100, bone at least
    /// 20. A snapshot holding water 40 comes back as 100, while weapon, wood and rock return
    /// unchanged.
    /// </summary>
    void DataReward()
    {
        person = dataCopy[0];
        water = dataCopy[1] < 100 ? 100 : dataCopy[1];
        food = dataCopy[2] < 100 ? 100 : dataCopy[2];
        weapon = dataCopy[3];
        wood = dataCopy[4];
        rock = dataCopy[5];
        bone = dataCopy[6] < 20 ? 20 : dataCopy[6];
        eventCount = dataCopy[7];
    }
    public void StartDataCostBySecond()
    {
        StartCoroutine(DataCostBySecond());
    }
    public void StartBlackBGFade(bool setBool, string dieWord = "")
    {
        StartCoroutine(BlackBGFade(setBool, dieWord));
    }
    public void StartBattleEvent(float delayTime)
    {
        StartCoroutine(BattleEvent(delayTime));
    }
    /// <summary>
    /// Both branches step alpha once per frame: 0.02 gives about 50 frames for the black fade, and
    /// 0.01 about 100 for the button.
    /// </summary>
    IEnumerator BlackBGFade(bool setBool, string dieWord)
    {
        if (setBool)
        {
            AM.Play("SceneAudio", "Musics/GameOver", false, 1f);
            while (black.alpha < 1)
            {
                yield return 0;
                black.alpha += 0.02f;
            }
            dieLabel.text = string.Format(dieWord,
                Language.sceneName[this.gameObject.GetLoadSceneId() - 2][SysData.languageId],
                SysData.day);
            dieLabel.text = dieLabel.text.Replace("\\n", "\n");
            dieDistanceLabel.text = distance + "m";
            dieLabel.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.1f);
            dieLabel.depth = 2;
            yield return new WaitForSeconds(1.0f);
            // Buttons accept clicks only after the label has been shown for 1.1 s.
            canClick = true;
            while (dieUiBtn.alpha < 1)
            {
                yield return 0;
                dieUiBtn.alpha += 0.01f;
            }
        }
        else
        {
            dieLabel.depth = -1;
            dieLabel.gameObject.SetActive(false);
            // The guard widget is shown, and time held at 0 below, only while SysData.isGuard is
            // false. With timeScale 0, every WaitForSeconds in this class stalls, so draining,
            // button timers and the battle delay all wait for HideGuard.
            guardUiWid.gameObject.SetActive(!SysData.isGuard);
            while (black.alpha > 0)
            {
                yield return 0;
                black.alpha -= 0.02f;
            }
            AM.Play("UiAudio", "Musics/DayBegin", false, 1f);
            Time.timeScale = SysData.isGuard ? 1 : 0;
        }
    }
    IEnumerator DataCostBySecond()
    {
        // Setting IsDefeat below stops the loop at its next check, so no further drain follows.
        while (!GM.gm.IsOver && !GM.gm.IsDefeat)
        {
            yield return new WaitForSeconds(15);
            // Setters clamp at 0, so 30 water reaches 0 on the third tick, 45 s in. Water is
            // checked first, so when both run out the water message is used.
            water -= 10; food -= 10;
            if (SysData.water <= 0)
            {
                GM.gm.IsDefeat = true;
                StartBlackBGFade(true, Language.dieByWater[SysData.languageId]);
            }
            else if (SysData.food <= 0)
            {
                GM.gm.IsDefeat = true;
                StartBlackBGFade(true, Language.dieByFood[SysData.languageId]);
            }
        }
    }
    IEnumerator ShowAddPlayerButton()
    {
        while (!GM.gm.IsOver && !GM.gm.IsDefeat)
        {
            // Re-shows the button on a fixed 15 s cycle that pressing it does not reset; the speed
            // button does the same every 30 s.
            yield return new WaitForSeconds(15);
            addPlayerBtn.SetActive(true);
        }
    }
    IEnumerator ShowAddSpeedButton()
    {
        while (!GM.gm.IsOver && !GM.gm.IsDefeat)
        {
            yield return new WaitForSeconds(30);
            addSpeedBtn.SetActive(true);
        }
    }
    IEnumerator UpdateDistance()
    {
        while (!GM.gm.IsOver && !GM.gm.IsDefeat)
        {
            yield return new WaitForSeconds(1);
            // distance is taken from InnerAnalytics.AddDistance once per scaled second and shown
            // with an m suffix.
            distance = InnerAnalytics.AddDistance();
            mainDistanceLabel.text = distance + "m";
        }
    }
    IEnumerator BattleEvent(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        bool eventDefeat = false;
        // timer counts frames, not seconds, so the event lasts 2700 frames: 45 s at 60 fps, 90 s
        // at 30 fps.
        int timer = 2700; //45 seconds * 60
        // Demand is read before eventCount is incremented, so the first event asks for 0-5 and the
        // third (eventCount 2) for 20-25. dataIndex picks the enemy, and offset by 3 it picks the
        // resource name.
        int dataNum = eventCount * 10 + Random.Range(0, 6), dataIndex = 0;
        DataType needData = DataType.Weapon;
        eventCount++;
        eventTimer.text = string.Format(
            Language.eventTimer[SysData.languageId],
            Mathf.CeilToInt(timer / 60f));
        eventTitle.color = Color.white;
        eventTimer.color = Color.red;
        eventTitle.alpha = 0;
        eventTimer.alpha = 0;
        eventTitle.text = string.Format(
            Language.eventTitle[SysData.languageId],
            Language.eventEnemy[dataIndex][SysData.languageId],
            dataNum,
            Language.eventRes[dataIndex + 3][SysData.languageId]);
        AM.Play("UiAudio", "Musics/EventStart", false, 1f);
        while (eventTitle.alpha < 1)
        {
            eventTitle.alpha += 0.01f; eventTimer.alpha += 0.01f;
            yield return 0;
        }
        while (timer > 0)
        {
            // CeilToInt keeps the shown seconds from hitting 0 early: 2700 frames show 45, 61 show
            // 2, 1 shows 1.
            eventTimer.text = string.Format(
                Language.eventTimer[SysData.languageId],
                Mathf.CeilToInt(timer / 60f));
            timer--;
            yield return 0;
        }
        switch (needData)
        {
            case DataType.Weapon:
                // The demand is subtracted even when stock falls short; the setter clamps the
                // result at 0.
                if (SysData.weapon < dataNum) eventDefeat = true;
                weapon -= dataNum;
                break;
            case DataType.Wood:
                if (SysData.wood < dataNum) eventDefeat = true;
                wood -= dataNum;
                break;
            case DataType.Rock:
                if (SysData.rock < dataNum) eventDefeat = true;
                rock -= dataNum;
                break;
        }
        int rewardWater = 0, rewardFood = 0;
        if (eventDefeat)
        {
            // A failed event takes 30% of water and food, rounded down, so 95 water loses 28.
            // Reaching 0 here becomes a defeat only on DataCostBySecond's next tick.
            rewardWater = Mathf.FloorToInt(SysData.water * 0.3f);
            rewardFood = Mathf.FloorToInt(SysData.food * 0.3f);
            water -= rewardWater;
            food -= rewardFood;
            eventTimer.text = string.Format(Language.eventReward[1],
                Language.eventRes[1][SysData.languageId],
                rewardWater,
                Language.eventRes[2][SysData.languageId],
                rewardFood);
            eventTitle.text = string.Format(Language.eventResult[1][SysData.languageId],
                Language.eventRes[dataIndex + 3][SysData.languageId]);
            eventTimer.color = Color.red;
            eventTitle.color = Color.red;
            AM.Play("UiAudio", "Musics/EventDef", false, 1f);
            InnerAnalytics.AddMissedCount();
        }
        else
        {
            // Int Random.Range excludes the top, so a win grants 10-29 of each.
            rewardWater = Random.Range(10, 30);
            rewardFood = Random.Range(10, 30);
            water += rewardWater;
            food += rewardFood;
            eventTimer.text = string.Format(Language.eventReward[0],
                Language.eventRes[1][SysData.languageId],
                rewardWater,
                Language.eventRes[2][SysData.languageId],
                rewardFood);
            eventTitle.text = string.Format(Language.eventResult[0][SysData.languageId],
                Language.eventEnemy[dataIndex][SysData.languageId]);
            eventTimer.color = Color.yellow;
            eventTitle.color = Color.green;
            AM.Play("UiAudio", "Musics/EventWin", false, 1f);
            InnerAnalytics.AddMissionCount();
        }
        // The result stays up 3 s, then fades over about 100 frames. The event runs once per
        // StartBattleEvent call.
        yield return new WaitForSeconds(3.0f);
        while (eventTitle.alpha > 0)
        {
            eventTitle.alpha -= 0.01f; eventTimer.alpha -= 0.01f;
            yield return 0;
        }
    }
    /// <summary>
    /// Unpauses the time held at 0 by BlackBGFade and sets isGuard, so later fade-ins and the Add,
    /// Jump and Drop guards no longer block.
    /// </summary>
    public void HideGuard()
    {
        guardUiWid.gameObject.SetActive(false);
        Time.timeScale = 1;
        SysData.isGuard = true;
    }
    public void AddPlayer()
    {
        if (!SysData.isGuard || GM.gm.IsOver || GM.gm.IsDefeat) return;
        // Caps the group at 5. The new player drops in 2 units left of the last one at height 8,
        // costs 5 bone and raises person by one.
        if (GM.gm.players.Count >= 5) return;
        Vector3 addPos = GM.gm.players[GM.gm.players.Count - 1].transform.position + Vector3.left * 2;
        addPos.y = 8;
        Player newPlayer = Extensions.LoadRes(addPos, Prefabs.player)
            .GetComponent<Player>();
        GM.gm.players.Add(newPlayer);
        bone -= 5;
        person++;
        AM.Play("UiAudio", "Musics/BtnClick", false, 1f);
        addPlayerBtn.SetActive(false);
        InnerAnalytics.AddPlayerCount();
    }
    public void AddSpeed()
    {
        if (!SysData.isGuard || GM.gm.IsOver || GM.gm.IsDefeat) return;
        // Sets IsSpeedUp on every player; unlike an Item pickup, it leaves IsItemAdd as it is.
        for (int i = 0; i < GM.gm.players.Count; i++)
        {
            GM.gm.players[i].IsSpeedUp = true;
        }
        AM.Play("UiAudio", "Musics/BtnClick", false, 1f);
        addSpeedBtn.SetActive(false);
        InnerAnalytics.AddSpeedUpCount();
    }
    public void PlayerJump()
    {
        if (!SysData.isGuard || GM.gm.IsOver || GM.gm.IsDefeat) return;
        // With several players, GM.gm.PlayerJumpOrder is run as a coroutine on this component; a
        // lone player gets OnClick directly.
        if (GM.gm.players.Count > 1)
            StartCoroutine(GM.gm.PlayerJumpOrder());
        else
            GM.gm.player.OnClick();
        AM.Play("UiAudio", "Musics/BtnClick", false, 1f);
    }
    public void PlayerDrop()
    {
        if (!SysData.isGuard || GM.gm.IsOver || GM.gm.IsDefeat) return;
        // Same split as PlayerJump, using PlayerDropOrder or OnSlide.
        if (GM.gm.players.Count > 1)
            StartCoroutine(GM.gm.PlayerDropOrder());
        else
            GM.gm.player.OnSlide();
        AM.Play("UiAudio", "Musics/BtnClick", false, 1f);
    }
    //------Button Event-----
    public void Home()
    {
        // Clearing canClick first makes repeated clicks do nothing; SysData.Restore runs before
        // scene 0 is loaded.
        if (!canClick) return;
        canClick = false;
        SysData.Restore();
        AM.Play("UiAudio", "Musics/BtnClick", false, 1f);
        AM.GetAudio("BackgrandAudio").Stop();
        this.gameObject.LoadScene(0);
    }
    /// <summary>
    /// Differs from Home only in loading scene 1 and not calling Stop on BackgrandAudio.
    /// </summary>
    public void Retry()
    {
        if (!canClick) return;
        canClick = false;
        SysData.Restore();
        AM.Play("UiAudio", "Musics/BtnClick", false, 1f);
        this.gameObject.LoadScene(1);
    }
    public void Vedio()
    {
        // canClick stays false until OnFail sets it again or OnComplete reloads the scene.
        if (!canClick) return;
        canClick = false;
        AM.Play("UiAudio", "Musics/BtnClick", false, 1f);
        AdsManager.adsHelper.OnVideoClick();
    }
    public void OnFail()
    {
        canClick = true;
    }
    /// <summary>
    /// Writes the snapshot back through the setters with the DataReward floors, then reloads the
    /// scene.
    /// </summary>
    public void OnComplete()
    {
        DataReward();
        gameObject.ReLoadScene();
    }
}
#endregion
