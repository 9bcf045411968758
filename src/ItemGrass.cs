/*
 * Grass item that gives its child sprite a random one of the first 27 sprites in the loaded sheet
 * on create and on reset, while its sort order, -100 or 10, is picked only at creation and kept on
 * reuse.
 */
using UnityEngine;

public class ItemGrass : GameItem
{
    private float scaleSize;
    private Sprite[] grassSprites = Resources.LoadAll<Sprite>("Sprites/Blocks/background-assets");

    public override void OnCreate()
    {
        obj = Extensions.LoadRes(cPos, resPath);

        obj.GetComponentInChildren<SpriteRenderer>().sprite = grassSprites[Random.Range(0, 27)];

        int[] loclayer = { -100, 10 };
        obj.SortLayer(loclayer[Random.Range(0, 2)]);
    }

    public override void OnReset()
    {
        obj.transform.position = cPos;
        obj.SetActive(true);
        obj.GetComponentInChildren<SpriteRenderer>().sprite = grassSprites[Random.Range(0, 27)];
    }
}
