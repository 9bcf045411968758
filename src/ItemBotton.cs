/*
 * Item that fills resPath with a random 0 to 9 and, on both create and reset, tilts the object by
 * a random whole angle from -5 to 5 degrees about Z.
 */
using UnityEngine;

public class ItemBotton : GameItem
{
    public override void OnCreate()  //底部为奖励道具时所重写的创建时的静态行为
    {
        obj = Extensions.LoadRes(cPos, string.Format(resPath, Random.Range(0, 10)));
        obj.transform.rotation = Quaternion.Euler(Vector3.forward * Random.Range(-5, 6));
        mItem = obj.GetComponent<Item>();
        mItem.StartEvent();
    }

    public override void OnReset()  //底部为奖励道具时所重写的重置时的静态行为
    {
        obj.transform.position = cPos;
        obj.SetActive(true);
        obj.transform.rotation = Quaternion.Euler(Vector3.forward * Random.Range(-5, 6));
        mItem.ResetEvent();
    }
}
