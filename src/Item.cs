/*
 * Drives a pickup in a 2D scene. ItemAdd, SpeedUp and Botton wait for a Player trigger, while the
 * resource types rise, then home in on the player and add to a UM.um counter when they arrive. A
 * triggered Botton spawns subNum resource items of its subItemType from GM.gm.poolSubItem, one
 * every 0.2 s. StartEvent or ResetEvent arms an item. Update then steps state from 1 (rise) to 2
 * (home in) and finally to DestroyEvent.
 */
using UnityEngine;
using System.Collections;

public class Item : MonoBehaviour {
    /// <summary>
    /// Order matters: the itemType &lt;= ItemType.Botton tests group the first three values, and
    /// (int)itemType indexes Textures.itemName.
    /// </summary>
    private enum ItemType
    {
        ItemAdd,
        SpeedUp,
        Botton,
        Water,
        Rock,
        Wood,
        Weapon,
        Bone,
        Food
    }
    [SerializeField]
    ItemType itemType;
    [SerializeField]
    ItemType subItemType;
    [SerializeField]
    int layerId;
    /// <summary>
    /// state 0 is idle, where mSpeed stays 0 so nothing moves, 1 is rising and 2 is homing. subNum
    /// is the child count on a Botton and the amount a resource item adds to UM.um; it stays 1
    /// unless TriggerEvent sets it.
    /// </summary>
    int state = 0, subNum = 1;
    float distance, angle, mSpeed;
    Vector3 targetPos;
    CapsuleCollider2D mBox { get { return GetComponent<CapsuleCollider2D>(); } }
    TrailRenderer mTrail { get { return GetComponent<TrailRenderer>(); } }
    SpriteRenderer m_Spr { get { return GetComponentInChildren<SpriteRenderer>(); } }
	void Update () {
        UpdateEvent();
	}

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            TriggerEvent(other.GetComponent<Player>());
        }
    }
    public void StartEvent()
    {
        if (itemType <= ItemType.Botton) //如果是机关
        {
            mBox.enabled = true;
            this.gameObject.SortLayer(layerId, "Default", Extensions.SortMode.Decrease);
        }
        else
        {
            // Rises to a point 4 units up with an x jitter in [-0.5, 0.5]. angle, in the same
            // range, later sets the orbit axis, and its sign sets the orbit direction.
            state = 1;
            targetPos = transform.position +
                Vector3.right * (0.5f - Random.value) +
                Vector3.up * 4;
            angle = 0.5f - Random.value;
            mTrail.enabled = false;
            this.gameObject.SortLayer(layerId, "Default", Extensions.SortMode.Decrease);
            m_Spr.sprite = Resources.Load<Sprite>(string.Format(Textures.itemTexture,
                Textures.itemName[(int)itemType]));
            transform.localScale = Vector3.one;
            transform.rotation = Quaternion.Euler(Vector3.zero);
        }
    }
    public void ResetEvent()
    {
        if (itemType <= ItemType.Botton) //如果是机关
        {
            mBox.enabled = true;
            this.gameObject.SortLayer(layerId, "Default", Extensions.SortMode.Decrease);
        }
        else
        {
            state = 1;
            targetPos = transform.position +
                Vector3.right * (0.5f - Random.value) +
                Vector3.up * 4;
            angle = 0.5f - Random.value;
            this.gameObject.SortLayer(layerId, "Default", Extensions.SortMode.Decrease);
            m_Spr.sprite = Resources.Load<Sprite>(string.Format(Textures.itemTexture,
                Textures.itemName[(int)itemType]));
            transform.localScale = Vector3.one;
            transform.rotation = Quaternion.Euler(Vector3.zero);
        }
    }
    public void UpdateEvent()
    {
        if (itemType <= ItemType.Botton) //如果是机关
            return;
        // Distance is floored at 3, so speed keeps a minimum near the target: 1 unit away in state
        // 1 still moves (3 + 2) = 5 units per second.
        distance = Vector3.Distance(transform.position, targetPos) < 3 ?
            3 : Vector3.Distance(transform.position, targetPos);
        if (state == 1)
        {
            mSpeed = (distance + 2) * Time.deltaTime;
        }
        else if (state == 2)
        {
            targetPos = GM.gm.player.transform.position + Vector3.up * 1.5f;
            transform.RotateAround(targetPos,
                Vector3.back * angle,
                90 * Time.deltaTime);
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * 0.25f, 0.1f);
            // Homing is much faster than the rise: 10 units away it moves 30 units per second.
            mSpeed = (distance + 20) * Time.deltaTime;
        }

        // MoveTowards never overshoots, so the exact equality test below is reached once the
        // remaining gap fits in one step.
        transform.position = Vector3.MoveTowards(transform.position, targetPos, mSpeed);
        if (transform.position == targetPos)
        {
            if (state == 1)
            {
                state = 2;
                mTrail.enabled = true;
                // Clear drops trail points from before homing, so no streak is drawn back along
                // the rise.
                mTrail.Clear();
                m_Spr.sprite = Resources.Load<Sprite>(Textures.point);
            }
            else if (state == 2)
            {
                DestroyEvent();
            }
        }
    }
    /// <summary>
    /// Resource types have no case here, so touching them does nothing; they are collected only by
    /// reaching the player in UpdateEvent.
    /// </summary>
    public void TriggerEvent(Player triPlayer)
    {
        switch (itemType)
        {
            case ItemType.ItemAdd:
                // ItemAdd and SpeedUp exclude each other: taking one clears the other, and an item
                // the player already holds is left in place.
                if (!triPlayer.IsItemAdd)
                {
                    triPlayer.IsSpeedUp = false;
                    triPlayer.IsItemAdd = true;
                    AM.Play("SceneAudio", "Musics/BuffGain", false, 1f);
                    DestroyEvent();
                }
                break;
            case ItemType.SpeedUp:
                if (!triPlayer.IsSpeedUp)
                {
                    triPlayer.IsItemAdd = false;
                    triPlayer.IsSpeedUp = true;
                    AM.Play("SceneAudio", "Musics/BuffGain", false, 1f);
                    DestroyEvent();
                }
                break;
            case ItemType.Botton:
                // Random.Range on ints excludes the upper bound, giving 2 or 3 children with
                // IsItemAdd and 1 or 2 otherwise.
                subNum = triPlayer.IsItemAdd ? Random.Range(2, 4) : Random.Range(1, 3);
                StartCoroutine(CreateSubItem());
                // For a Botton, DestroyEvent only disables the collider and leaves the object
                // active. This keeps the CreateSubItem coroutine running and blocks a second
                // trigger.
                DestroyEvent();
                switch (subItemType)
                {
                    case ItemType.Water:
                        AM.Play("SceneAudio", "Musics/ItemWater", false, 1f);
                        break;
                    case ItemType.Food:
                        AM.Play("SceneAudio", "Musics/ItemFood", false, 1f);
                        break;
                    case ItemType.Weapon:
                        AM.Play("SceneAudio", "Musics/ItemWeapon", false, 1f);
                        break;
                    case ItemType.Wood:
                        AM.Play("SceneAudio", "Musics/ItemWood", false, 1f);
                        break;
                    case ItemType.Rock:
                        AM.Play("SceneAudio", "Musics/ItemRock", false, 1f);
                        break;
                    case ItemType.Bone:
                        AM.Play("SceneAudio", "Musics/ItemBone", false, 1f);
                        break;
                }
                break;
        }
    }
    /// <summary>
    /// ItemAdd and SpeedUp are deactivated, and a Botton keeps its object. Each resource type adds
    /// subNum to the matching UM.um counter, then turns off its trail and is deactivated.
    /// </summary>
    public void DestroyEvent()
    {
        switch (itemType)
        {
            case ItemType.ItemAdd:
                mBox.enabled = false;
                this.gameObject.SetActive(false);
                break;
            case ItemType.SpeedUp:
                mBox.enabled = false;
                this.gameObject.SetActive(false);
                break;
            case ItemType.Botton:
                mBox.enabled = false;
                break;
            case ItemType.Water://-----Sub
                UM.um.water += subNum;
                mTrail.enabled = false;
                this.gameObject.SetActive(false);
                break;
            case ItemType.Rock://-----Sub
                UM.um.rock += subNum;
                mTrail.enabled = false;
                this.gameObject.SetActive(false);
                break;
            case ItemType.Bone://-----Sub
                UM.um.bone += subNum;
                mTrail.enabled = false;
                this.gameObject.SetActive(false);
                break;
            case ItemType.Wood://-----Sub
                UM.um.wood += subNum;
                mTrail.enabled = false;
                this.gameObject.SetActive(false);
                break;
            case ItemType.Food://-----Sub
                UM.um.food += subNum;
                mTrail.enabled = false;
                this.gameObject.SetActive(false);
                break;
            case ItemType.Weapon://-----Sub
                UM.um.weapon += subNum;
                mTrail.enabled = false;
                this.gameObject.SetActive(false);
                break;
        }
    }
    IEnumerator CreateSubItem()
    {
        // Counts down a local copy and spawns one pooled child every 0.2 s; with subNum 3, the
        // last child appears 0.4 s after the first.
        int num = subNum;
        while (num > 0)
        {
            GameItem newItem = GM.gm.poolSubItem.New(transform.position);
            newItem.mItem.layerId = layerId - 1;
            newItem.mItem.itemType = subItemType;
            newItem.OnReset();
            num--;
            yield return new WaitForSeconds(0.2f);
        }
    }
}
