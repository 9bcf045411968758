/*
 * Item that fills the resPath format string with a random number from 1 to 9, since integer
 * Random.Range excludes 10.
 */
using UnityEngine;

public class ItemBlock : GameItem
{
    public override void OnCreate()
    {
        obj = Extensions.LoadRes(cPos, string.Format(resPath, Random.Range(1, 10)));
        mItem = obj.GetComponent<Item>();
        mItem.StartEvent();
    }

    public override void OnReset()
    {
        obj.transform.position = cPos;
        obj.SetActive(true);
        mItem.ResetEvent();
    }
}
