/*
 * Title scene controller. Start registers the audio channels, plays the menu music, darkens skybox
 * and fog, freezes scene animators, then either skips the story when SysData.isGuard is set or
 * shows it with a typewriter effect. StartGame runs WaitForGameStart, which fades out the black
 * backdrop and story, fades in the main menu and only then sets canClick. StartAnim brightens sky
 * and fog, ChangePlayerState runs the hero forward and loads scene 1, and SkipToNext loads it at
 * once. canClick gates StartAnim and the music and sound toggles, and is cleared while help or
 * achievements are open.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class StartScene : MonoBehaviour
{
    private Skybox skybox;          //天空盒对象
    private float exposure;          //当前天空盒的亮度
    /// <summary>
    /// Exposure rises 0.5 per second, so the sky reaches full brightness 2 seconds after StartAnim.
    /// </summary>
    private float exposureChange = 0.5f; //天空盒亮度渐变的大小
    private float startTime;        //加载开始时间

    private bool canClick;          //按键响应开关

    [SerializeField] private Animator[] objAnims;   //场景内动画效果数组
    [SerializeField] private GameObject air;        //开始加载前的天空盒
    [SerializeField] private GameObject stars;      //加载结束后的天空盒
    [SerializeField] private GameObject m_Player;   //主角对象
    [SerializeField] private Camera m_Camera;       //主相机
    [SerializeField] private UISprite blackBack;    //黑色背景
    [SerializeField] private UILabel ui_Story;      //故事情节UI
    [SerializeField] private UIWidget ui_MainScene; //主场景UI
    [SerializeField] private UISprite skipBtn;      //跳过按钮
    [SerializeField] private UISprite musicBtn;     //音乐控制按钮
    [SerializeField] private UISprite soundBtn;     //音效控制按钮
    [SerializeField] private UISprite achieveBtn;   //成就界面按钮
    [SerializeField] private UISprite helpUi;       //帮助界面
    [SerializeField] private UISprite achieveUi;    //成就界面

    [SerializeField] private Color minimum = new Color(60.0f / 255, 40.0f / 255, 35.0f / 255);        //天空盒颜色渐变开始颜色
    [SerializeField] private Color maximum = new Color(1, 215.0f / 255, 150.0f / 255);                //天空盒颜色渐变最终颜色

    [SerializeField] private float delayTime = 3.0f;        //加载UI时长
    [SerializeField] private AudioClip[] perloadClips;      //需要预加载的音效

    private Animator m_anim { get { return GetComponent<Animator>(); } }    //主角动画组件

    private void Start()
    {
        //音乐管理初始化
        AddMusicManager();
        // perloadClips needs at least three entries: menu music here, the start sound in StartAnim
        // and the game music before loading scene 1.
        AM.Play("BackgrandAudio", perloadClips[0], true, 1.0f);

        gameObject.SysDefaultSet(60, -1);   //窗口默认设置

        //初始化首界面状态的相关设置
        skybox = m_Camera.GetComponent<Skybox>();          //获取当前相机的天空盒
        skybox.material.SetFloat("_Exposure", 0);   //设置天空盒亮度
        RenderSettings.fogColor = minimum;         //设置场景雾颜色

        //比赛开始前，将场景动画组件先行禁用
        m_anim.enabled = false;
        for (int i = 0; i < objAnims.Length; i++)
            objAnims[i].enabled = false;

        air.SetActive(false);      //将加载完成时的天空盒先行禁用
        stars.SetActive(true);     //将加载开始时的天空盒设为活跃状态
        skipBtn.gameObject.SetActive(false);
        helpUi.gameObject.SetActive(false);
        achieveUi.gameObject.SetActive(false);

        // The menu starts hidden behind a fully opaque black backdrop; WaitForGameStart reverses
        // both.
        ui_MainScene.alpha = 0;
        blackBack.alpha = 1;

        if (SysData.isGuard == true)     //判断是否跳过开始场景介绍，直接进入游戏场景
        {
            ui_Story.alpha = 0;
            // Clearing onFinished keeps any finish callback on the typewriter from running
            // alongside the direct StartGame call.
            ui_Story.GetComponent<TypewriterEffect>().onFinished = null;
            // Both branches override the inspector delay: 0.1 seconds when skipping, 2 otherwise.
            delayTime = 0.1f;
            StartGame();
        }
        else
        {
            delayTime = 2;
            ui_Story.alpha = 1;
            ui_Story.text = Language.gameStory[SysData.languageId];
            // The stored story marks breaks with the two characters backslash and n; this turns
            // them into real newlines.
            ui_Story.text = ui_Story.text.Replace(@"\n","\n");
            // Language 1 types 8 characters per second, others 15.
            ui_Story.GetComponent<TypewriterEffect>().charsPerSecond = SysData.languageId == 1 ? 8 : 15;
        }
       
        musicBtn.spriteName = SysData.isMusicOpen ? "MusicOpen" : "MusicShut";
        musicBtn.GetComponent<UIButton>().normalSprite = musicBtn.spriteName;
        soundBtn.spriteName = SysData.isSoundOpen ? "SoundOpen" : "SoundShut";
        soundBtn.GetComponent<UIButton>().normalSprite = soundBtn.spriteName;
    }

    public void StartAnim() //开始场景动画
    {
        // canClick is false until WaitForGameStart finishes, and clearing it here ignores repeated
        // taps.
        if (!canClick) return;
        canClick = false;

        AM.Play("UiAudio","Musics/BtnClick",false,1);
        AM.Play("SceneAudio", perloadClips[1], false,0.6f);
        AM.GetAudio("BackgrandAudio").Stop();

        ui_MainScene.alpha = 0;
        m_anim.enabled = true;              //激活场景动画组件
        air.SetActive(true);                //激活加载完成时的天空盒
        stars.SetActive(false);            //禁用加载开始时的天空盒
        for (int i = 0; i < objAnims.Length; i++)   //激活所有场景动画组件
            objAnims[i].enabled = true;

        startTime = Time.time;             //记录下开始时间
        StartCoroutine(FogColorLerp());    //启动天空盒和场景背景雾的颜色渐变效果
        // The skip button appears only when SysData.isGuard is set.
        skipBtn.gameObject.SetActive(SysData.isGuard);
    }

    //改变主角的状态
    public void ChangePlayerState()
    {
        m_Player.GetComponent<Animation>().Play("Run");    //将主角的动画状态设为跑步
        StartCoroutine(PlayerMove());                      //主角移动到场景前方
    }
    
    //等待游戏开始
    IEnumerator WaitForGameStart()
    {
        yield return new WaitForSeconds(delayTime);     //等待UI加载时长

        // Fades step per frame, not per second: 0.02 empties the backdrop in 50 frames, and 0.01
        // fills the menu in 100.
        while (blackBack.alpha > 0)
        {
            blackBack.alpha -= 0.02f;
            ui_Story.alpha -= 0.02f;
            yield return 0;
        }

        while (ui_MainScene.alpha < 1)
        {
            ui_MainScene.alpha += 0.01f;
            yield return 0;
        }

        canClick = true;
    }
    
    //天空盒和雾颜色渐变
    IEnumerator FogColorLerp()
    {
        // The loop never ends by itself; it keeps running after exposure caps at 1 until
        // SkipToNext stops it or the scene unloads.
        while (true)
        {
            yield return 0;

            exposure += Time.deltaTime * exposureChange;  //当前亮度等于自身加上当前帧间时间乘上亮度变化

            if (exposure > 1) exposure = 1;      //如果当前亮度值大于1，等于1
            skybox.material.SetFloat("_Exposure", exposure);   //天空盒亮度等于当前亮度值

            // Fog stays at minimum for 2 seconds after StartAnim, then blends to maximum over 1.8
            // seconds; at 2.9 seconds lastTime is 0.9 and the colour is halfway.
            float lastTime = Time.time - startTime - 2;         //记录到当前帧的总时间减加载开始时间，再减渐变开始时间
            float lerp = Mathf.Clamp(lastTime, 0, 1.8f) / 1.8f;     //单位时间内的变化量启动计算
            RenderSettings.fogColor = Color.Lerp(minimum, maximum, lerp); //设置雾颜色渐变
        }
    }

    //主角移动
    IEnumerator PlayerMove()
    {
        // The run lasts 40 frames at 20 units per second, so its length depends on frame rate:
        // about 13.3 units at 60 fps.
        int movetime = 40;     //移动的帧数

        while (movetime > 0)     //主角向前移动
        {
            yield return 0;

            m_Player.transform.position += m_Player.transform.forward * 20 * Time.deltaTime;  //主角向前移动
            movetime--;
        }
        
        AM.Play("BackgrandAudio", perloadClips[2], true, 0.2f);       //主角跑完后，播放游戏背景音乐
        gameObject.LoadScene(1);   //载入游戏场景
    }

    //开始游戏
    public void StartGame()
    {
        StartCoroutine(WaitForGameStart());
    }

    public void SkipToNext()    //跳过开始场景
    {
        // This also stops PlayerMove and WaitForGameStart, so neither loads nor fades afterwards.
        StopAllCoroutines();    //关闭所有的协程，不让天空盒渐变效果继续执行
        AM.GetAudio("SceneAudio").Stop();
        AM.Play("UiAudio", "Musics/BtnClick",false,1);
        AM.Play("BackgrandAudio", perloadClips[2],true,0.2f);
        gameObject.LoadScene(1);
    }
    
    public void SetMusic()
    {
        if (!canClick) return;

        SysData.isMusicOpen = !SysData.isMusicOpen;
        musicBtn.spriteName = SysData.isMusicOpen ? "MusicOpen" : "MusicShut";
        // normalSprite is updated too so the button keeps showing the new icon through its own
        // state changes.
        musicBtn.GetComponent<UIButton>().normalSprite = musicBtn.spriteName;
        if(SysData.isMusicOpen)
        {
            AM.Continue("BackgrandAudio");
        }
        else
        {
            AM.GetAudio("BackgrandAudio").Pause();
        }
    }

    public void SetSound()
    {
        if (!canClick) return;
        
        SysData.isSoundOpen = !SysData.isSoundOpen;
        soundBtn.spriteName = SysData.isSoundOpen ? "SoundOpen" : "SoundShut";
        soundBtn.GetComponent<UIButton>().normalSprite = soundBtn.spriteName;
    }

    public void ShowHelp()
    {
        helpUi.gameObject.SetActive(true);
        helpUi.alpha = 1;
        // These two do not check canClick; they clear it so the menu buttons ignore input until
        // ShutHelp or ShutAchieve restores it.
        canClick = false;
    }

    public void ShowAchieve()
    {
        achieveUi.gameObject.SetActive(true);
        achieveUi.alpha = 1;
        canClick = false;

        UpdateAchieveInfo();
    }

    public void UpdateAchieveInfo()
    {
        Transform uiContent = achieveUi.transform.Find("Content");
        Transform item;

        int i;
        bool resultStep = false;
        // Thirteen achievements map in order to Item1 to Item13; each case computes whether one is
        // met, and its Tag child is shown when it is.
        for (i = 0; i < 13; i++)
        {
            switch (i)
            {
                case 0:
                    resultStep = InnerAnalytics.analytyInfo.distance >= 300;
                    break;
                case 1:
                    resultStep = InnerAnalytics.analytyInfo.distance >= 1500;
                    break;
                case 2:
                    resultStep = InnerAnalytics.analytyInfo.distance >= 1800;
                    break;
                case 3:
                    resultStep = InnerAnalytics.analytyInfo.missedCount >= 5;
                    break;
                case 4:
                    resultStep = InnerAnalytics.analytyInfo.missionCount >= 10;
                    break;
                case 5:
                    // Case 5 needs no misses and at least one mission counted, so a profile with
                    // zero counts does not earn it.
                    resultStep = InnerAnalytics.analytyInfo.missedCount == 0 && InnerAnalytics.analytyInfo.missionCount >= 1;
                    break;
                case 6:
                    resultStep = InnerAnalytics.analytyInfo.playerCount >= 5;
                    break;
                case 7:
                    resultStep = InnerAnalytics.analytyInfo.playerCount >= 10;
                    break;
                case 8:
                    resultStep = InnerAnalytics.analytyInfo.distanceWithOutPlayer >= 500;
                    break;
                case 9:
                    resultStep = InnerAnalytics.analytyInfo.distanceWithOutPlayer >= 1000;
                    break;
                case 10:
                    resultStep = InnerAnalytics.analytyInfo.withOutSpeedUp == 1;
                    break;
                case 11:
                    resultStep = InnerAnalytics.analytyInfo.day >= 3;
                    break;
                case 12:
                    resultStep = InnerAnalytics.analytyInfo.day >= 5;
                    break;
            }

            item = uiContent.Find("Item" + (i + 1));
            item.Find("Tag").gameObject.SetActive(resultStep);
        }
        
    }

    public void ShutAchieve()
    {
        achieveUi.alpha = 0;
        canClick = true;
        achieveUi.gameObject.SetActive(false);
    }
    
    public void ShutHelp()
    {
        helpUi.alpha = 0;
        canClick = true;
        helpUi.gameObject.SetActive(false);
    }

    private void AddMusicManager()      //添加音乐管理器的播放列表
    {
        // BackgrandAudio is the only music channel, which SetMusic pauses and resumes; the others
        // carry sound effects, and MonsterAudio is also used by Crow and Wolf.
        AM.AddAudioPlayer("BackgrandAudio", AM.AudioType.Music);
        AM.AddAudioPlayer("UiAudio", AM.AudioType.Sound);
        AM.AddAudioPlayer("PlayerAudio", AM.AudioType.Sound);
        AM.AddAudioPlayer("MonsterAudio", AM.AudioType.Sound);
        AM.AddAudioPlayer("SceneAudio", AM.AudioType.Sound);
    }
}
