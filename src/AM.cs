/*
 * Keeps a registry of named audio players under one helper object that survives scene loads. Each
 * player is a GameObject with one AudioSource. Callers create a player with AddAudioPlayer, then
 * address it by name in Play, Continue and GetAudio. Play and Continue first compare the player's
 * type with the saved MusicOpen or SoundOpen preference and do nothing when that category is off.
 * CleanUp destroys and unregisters every player.
 */
using System.Collections.Generic;
using UnityEngine;

public class AM
{
    /// <summary>
    /// AddComponent runs AMHelper.Awake at once, so the parent exists and persists before the first
    /// player is attached under it.
    /// </summary>
    private static AMHelper am = new GameObject("AMHelper").AddComponent<AMHelper>();
    public static Dictionary<string, AudioPlayer> apDic = new Dictionary<string, AudioPlayer>();
    public static int maxnum = 10;
    public static AudioPlayer AddAudioPlayer(string name, AudioType type = AudioType.Sound)
    {
        // The cap holds for new names only; an existing name is returned below.
        if (apDic.Count >= maxnum && !apDic.ContainsKey(name))
        {
            throw new System.Exception(string.Format("音频播放器数量超过{0}个限制!!!!!", maxnum));
        }
        if (apDic.ContainsKey(name))
        {
            UnityEngine.Debug.Log(string.Format("{0}音频播放器已存在,无需添加", name));
            return apDic[name];
        }
        AudioPlayer ap = new GameObject(name).AddComponent<AudioPlayer>();
        apDic.Add(name, ap);
        ap.myaudio = ap.gameObject.AddComponent<AudioSource>();
        ap.type = type;
        ap.myaudio.playOnAwake = false;
        ap.transform.parent = am.transform;
        return ap;
    }
    public static void RemoveAduioPlayer(string name)
    {
        // An unknown name throws KeyNotFoundException from the indexer before anything is removed.
        AudioPlayer tempap = apDic[name];
        apDic.Remove(name);
        Object.Destroy(tempap.gameObject);
    }
    public static bool AudioIsOpen(AudioPlayer ap)
    {
        // 1.GetPref stores 1 when the key is missing, so both categories count as open until a 0
        // is saved.
        if (1.GetPref("MusicOpen") == 0 && ap.type == AudioType.Music)
        {
            return false;
        }
        if (1.GetPref("SoundOpen") == 0 && ap.type == AudioType.Sound)
        {
            return false;
        }
        return true;
    }
    public static void Play(string apname, string clippath, bool setloop = false, float vol = 1)
    {
        AudioPlayer ap = apDic[apname];
        if (!AudioIsOpen(ap))
        {
            return;
        }
        // A new clip replaces the current one when the source is idle or the loop setting differs.
        // Otherwise the clip is layered with PlayOneShot at volume scale vol, so a looping track
        // called again with setloop true keeps running.
        if (!ap.myaudio.isPlaying || ap.myaudio.loop != setloop)
        {
            ap.myaudio.clip = Resources.Load<AudioClip>(clippath);
            ap.myaudio.volume = vol;
            ap.myaudio.Play();
        }
        else
        {
            ap.myaudio.PlayOneShot(Resources.Load<AudioClip>(clippath), vol);
        }
        ap.myaudio.loop = setloop;

    }
    public static void Play(string apname, AudioClip clip, bool setloop = false, float vol = 1)
    {
        AudioPlayer ap = apDic[apname];
        if (!AudioIsOpen(ap))
        {
            return;
        }
        if (!ap.myaudio.isPlaying || ap.myaudio.loop != setloop)
        {
            ap.myaudio.clip = clip;
            ap.myaudio.volume = vol;
            ap.myaudio.Play();
        }
        else
        {
            ap.myaudio.PlayOneShot(clip, vol);
        }
        ap.myaudio.loop = setloop;
    }
    public static void Continue(string apname)
    {
        AudioPlayer ap = apDic[apname];
        if (!AudioIsOpen(ap))
        {
            return;
        }
        ap.myaudio.Play();
    }
    public static AudioSource GetAudio(string apname)
    {
        AudioPlayer target = null;
        if (apDic.TryGetValue(apname, out target))
        {
            return target.myaudio;
        }
        throw new System.Exception("没有这个播放器");
    }
    public static void CleanUp()
    {
        if (apDic.Count == 0)
        {
            return;
        }
        // The loop runs over a copy because removing keys from the dictionary while enumerating it
        // would throw.
        foreach (var item in new List<KeyValuePair<string, AudioPlayer>>(apDic))
        {
            Object.Destroy(item.Value.gameObject);
            apDic.Remove(item.Key);
        }
    }
    public class AudioPlayer : MonoBehaviour
    {
        public AudioSource myaudio { get; set; }
        public AudioType type { get; set; }
    }

    public enum AudioType
    {
        Sound,
        Music,
    }
}

public class AMHelper : MonoBehaviour
{
    public void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
