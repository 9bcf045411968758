/*
 * Item entry implementing IPoolChild: OnCreate loads the prefab at cPos from resPath and starts
 * its Item component; OnReset moves that same object back to cPos, reactivates it and resets the
 * Item, so OnCreate must run first.
 */
using UnityEngine;
public class GameItem : IPoolChild    //Item的对象类，自身从IpoolChild类中继承创建时的静态行为，重置时的静态行为
{
    public string resPath {get; set; }      //Item的路径
    public Vector3 cPos { get; set; }       //生成Item时的坐标
    public GameObject obj { get; set; }     //Item的总体对象
    public Item mItem;      //Item具体类别的执行组件

    public virtual void OnCreate()  //继承并重写创建时的行为
    {
        obj = Extensions.LoadRes(cPos, resPath);    //取得该Item的总体对象
        mItem = obj.GetComponent<Item>();   //调用Item的唤醒行为
        mItem.StartEvent();
    }

    public virtual void OnReset()    //继承并重写重置时的行为
    {
        obj.transform.position = cPos;  //调整生成坐标
        obj.SetActive(true);    //激活该对象
        mItem.ResetEvent();     //调用Item的重置行为
    }
}
