/*
 * Same as GameTrap except that the prefab name is drawn from Prefabs.forTrapName; reset is
 * inherited.
 */
using UnityEngine;

public class ForTrap : GameTrap
{
    public override void OnCreate() //创建时的静态行为
    {
        obj = Extensions.LoadRes(cPos, string.Format(resPath, Prefabs.forTrapName[Random.Range(0, Prefabs.forTrapName.Length)]));  //取得陷阱总体对象 
        baseTrap = obj.GetComponent<BaseTrap>() == null ? obj.GetComponentInChildren<BaseTrap>() : obj.GetComponent<BaseTrap>();
        baseTrap.OnCreate();     //开始调用自身陷阱基类的唤醒行为
    }
}
