/*
 * Holds static game state: resource counts, day and event counters, persisted option flags, and a
 * queue of level scene ids. The static constructor applies the defaults on first use, and Restore
 * reapplies them for a new run.
 */
using System;
using System.Collections;
using UnityEngine;


public class SysData{

	//data Info....
	public enum DataType
	{
		Person,
		Water,
		Food,
		Weapon,
		Wood,
		Rock,
        Bone,
	}
        public static int eventCount;
        public static int day;	//天数
	public static int person;	//成员数量
	public static int water;	//水
	public static int food;		//食物
	public static int rock,weapon,wood,bone;	//道具类

    /// <summary>
    /// Scene ids not yet played in the current cycle.
    /// </summary>
    private static ArrayList sceneList;

    static SysData()
    {
        DataDefaultSet();
        SceneDefaultSet();
    }

    public static int languageId
    {
        get
        {

            return day.CheckLanguageId();
        }
    }

    public static bool isGuard
    {
        get
        {
            // Any nonzero stored value counts as true; the music and sound flags below pass 1
            // where this one passes 0.
            return Extensions.GetPref(0, "IsGuided") == 0 ? false : true;
        }
        set
        {
            if (value)
            {
                Extensions.SavePref(1, "IsGuided");
            }
            else
            {
                Extensions.SavePref(0, "IsGuided");
            }
        }
    }

    public static bool isMusicOpen
    {
        get
        {
            return Extensions.GetPref(1, "MusicOpen") == 0 ? false : true;
        }
        set
        {
            if (value)
            {
                Extensions.SavePref(1, "MusicOpen");
            }
            else
            {
                Extensions.SavePref(0, "MusicOpen");
            }
        }
    }

    public static bool isSoundOpen
    {
        get
        {
            return Extensions.GetPref(1, "SoundOpen") == 0 ? false : true;
        }
        set
        {
            if (value)
            {
                Extensions.SavePref(1, "SoundOpen");
            }
            else
            {
                Extensions.SavePref(0, "SoundOpen");
            }
        }
    }

    public static void Restore()
    {
        DataDefaultSet();
        SceneDefaultSet();
    }
    //UM show
    public static int[] dataArr
    {
        get
        {
            // Order matches DataType values 0 to 6, with eventCount appended at index 7.
            return new int[] { person, water, food, weapon, wood, rock, bone, eventCount };
        }
    }

        public static void DataDefaultSet(){
		person = 1;
		water = 100;
		food = 100;

		rock = 0;
		weapon = 0;
		wood = 0;
        bone = 10;
        day = 1;
        eventCount = 1;
	}

	public static ArrayList SceneDefaultSet(){
		//local map
		sceneList = new ArrayList ();
		// Scene ids 2 through 8, seven in all.
		for (int i=2;i<9;i++)
		{
			 sceneList.Add(i);
		}
		return sceneList;
	}

        public static int GetNextScene(){
		int rdid = 0;
		int id = 2;  //normal
		if (sceneList.Count == 0) {
			SceneDefaultSet ();
		}
		// Scene 2 is served first in each cycle: a refilled list holds it at index 0, the index
		// removed below while rdid stays 0. After that, scenes come out in random order without
		// repeats until the list is empty and refills.
		if (sceneList.Contains (2)) {
			id = 2;
		}else{
			rdid = UnityEngine.Random.Range (0, sceneList.Count);
			id = (int)sceneList [rdid];
		}
		sceneList.RemoveAt (rdid);		
		return id;
	}
}
