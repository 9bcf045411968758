/*
 * Trap entry implementing IPoolChild: OnCreate fills the resPath format string with a random name
 * from Prefabs.allTrapName, loads it at cPos and starts the BaseTrap on the root or, failing that,
 * on a child. OnReset reuses that object and BaseTrap, so OnCreate must run first.
 */
using UnityEngine;
public class GameTrap : IPoolChild  //陷阱对象类
{
    public string resPath { get; set; }  //陷阱路径
    public Vector3 cPos { get; set; }  //生成位置
    public GameObject obj { get; set; }   //总体对象
    public BaseTrap baseTrap;    //各陷阱基类唤醒行为组件
    
    public virtual void OnCreate()              //创建时的静态行为
    {
        obj = Extensions.LoadRes(cPos, string.Format(resPath, Prefabs.allTrapName[Random.Range(0, Prefabs.allTrapName.Length)]));  //取得陷阱总体对象 
        baseTrap = obj.GetComponent<BaseTrap>() == null ? obj.GetComponentInChildren<BaseTrap>() : obj.GetComponent<BaseTrap>();
        baseTrap.OnCreate();     //开始调用自身陷阱基类的唤醒行为
    }

    public virtual void OnReset()               //激活时的静态行为
    {
        obj.transform.position = cPos;  //调整生成坐标
        obj.SetActive(true);            //激活
        baseTrap.OnReset();             //开始调用自身陷阱基类的唤醒行为
    }
}
