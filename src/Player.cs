/*
 * Runner character; several may exist, held in GM.gm.players with index 0 in front. Each frame,
 * once SysData.isGuard is set and the game is not lost, DropWatch applies gravity or landing,
 * speed eases toward maxSpeed, and the position advances by (xm, ym). xm is recomputed from speed
 * only in the M_Speed setter, while ym is the per-frame vertical step held in dropSpeed. OnClick
 * jumps and then turns a jump into flight, OnSlide drops the runner to the ForRoad layer, and the
 * EndJump trigger launches it and marks the level over.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class Player : MonoBehaviour
{
    [SerializeField] private SpriteRenderer iconSpr; //头顶上的道具图标
    [SerializeField] private GameObject itemEft;     //道具获取时的特效
    private float m_Speed;                           //移动速度

    private float xm;                               //当前X轴的运动量
    private float ym;                               //当前Y轴的运动量

    //人物状态
    private bool isFly = false;                     //是否处于飞行的Combo范围内
    private bool isDrop;                            //是否处于下落状态
    private string locLayer = "Road";               //当前处于哪个Layer
    private bool isJump = true;                     //是否处于跳跃状态
    private bool isDead = false;                    //是否死亡
    private bool isSpeedUp = false;                 //是否处于加速状态
    private bool isItemAdd = false;                 //是否处于幸运状态
    private bool isAutoDrop = false;                //是否处于滑铲的自由落体状态

    //获取组件的属性
    public Rigidbody2D m_Rigid { get { return GetComponent<Rigidbody2D>(); } }
    public Animator m_anim { get { return GetComponent<Animator>(); } }
    public CapsuleCollider2D m_Collider { get { return GetComponent<CapsuleCollider2D>(); } }
    public Vector3 m_Vect { get { return new Vector3(xm, ym, 0); } }
    public AnimatorStateInfo m_AnimInfo { get { return m_anim.GetCurrentAnimatorStateInfo(0); } }

    /// <summary>
    /// Returns -1 once this player has been removed from the list.
    /// </summary>
    private int mIndex { get { return GM.gm.players.IndexOf(this); } } //当前玩家排序

    private float maxSpeed
    {
        get
        {
            if (IsFly)
                return IsSpeedUp ? 9.5f : 9;

            if (IsJump)
                return IsSpeedUp ? 8.5f : 8f;

            // Players behind the first chase the one ahead: a leader at x=10 targeting 6 with this
            // player at x=7 gives 3 + (6 - 2) = 7, so the gap closes faster the wider it is, and
            // the target drops to 0 once level or ahead.
            if (mIndex - 1 >= 0)
            {
                float distance = GM.gm.players[mIndex - 1].transform.position.x - transform.position.x;

                if (distance <= 0) return 0;

                return distance + (GM.gm.players[mIndex - 1].maxSpeed - 2);
            }

            return IsSpeedUp ? 7f : 6f;
        }
    }

    //前进速度属性
    public float M_Speed
    {
        // While jumping or flying the getter returns the target directly, so the Lerp in Update
        // sets that speed at once; once the level is over, the end jump's launch speed eases down.
        get { return (IsJump || IsFly) && !GM.gm.IsOver ? maxSpeed : m_Speed; }
        set
        {
            m_Speed = value;
            m_anim.SetFloat("Speed", m_Speed);
            // While the Down animation state plays, horizontal movement stops.
            xm = IsState("Down") ? 0 : m_Speed * Time.deltaTime;
        }
    }

    public float dropSpeed
    {
        get { return ym; }
        set
        {
            ym = value;
            m_anim.SetFloat("DropSpeed", value);
        }
    }

    //下落状态属性
    public bool IsGround
    {
        get
        {
            float distance = transform.GetYAwayRoad(0.5f, GetLocLayer());

            // Reading IsGround also updates IsDrop: grounded under 0.1 units, falling above 4,
            // neither in between.
            if (distance < 0.1f)
            {
                IsDrop = false;
                return true;
            }

            if (distance > 4)
                IsDrop = true;
            else
                IsDrop = false;

            return false;
        }
    }

    public bool IsJump { get { return isJump; } set { isJump = value; m_anim.SetBool("Jump", value); } }    //跳跃状态属性
    public bool IsFly { get { return isFly; } set { isFly = value; m_anim.SetBool("Fly", value); } }          //飞跃状态属性
    
    public bool IsDead   //是否死亡
    {
        get { return isDead; }
        set
        {
            if (value)
            {
                // Death stops forward motion, gives a small upward step and draws the body above
                // others; with the collider made a trigger and GetLocLayer returning UI, the
                // ground check no longer uses the road layers.
                M_Speed = 0;
                dropSpeed = 0.3f;
                gameObject.SortLayer(150);
            }
            m_Collider.isTrigger = value;
            isDead = value;
        }
    }

    //下落状态属性
    public bool IsDrop
    {
        get { return isDrop || isAutoDrop; }
        // ORing with isAutoDrop keeps the Drop flag on for the whole slide.
        set { isDrop = value || isAutoDrop; m_anim.SetBool("Drop", isDrop); }
    }

    public bool IsAutoDrop    //滑铲自由落体状态属性
    {
        get { return isAutoDrop; }
        set { isAutoDrop = value; m_anim.SetBool("Drop", isAutoDrop); }
    }

    public bool IsSpeedUp   //是否处于加速状态
    {
        get { return isSpeedUp; }
        set 
        {
            isSpeedUp = value;
            iconSpr.sprite = value ? Resources.Load<Sprite>(Textures.speedUp) : null;
            // Turning the effect off first makes enabling it restart even if it was already
            // active; IsItemAdd shares the same icon and effect, so whichever was set last decides
            // what shows.
            itemEft.SetActive(false);
            itemEft.SetActive(value);
        }
    }

    public bool IsItemAdd   //是否处于幸运状态
    {
        get { return isItemAdd; }
        set 
        {
            isItemAdd = value;
            iconSpr.sprite = value ? Resources.Load<Sprite>(Textures.itemAdd) : null;
            itemEft.SetActive(false);
            itemEft.SetActive(value);
        }
    }
    
    void Update ()
    {
        if (GM.gm.IsDefeat || !SysData.isGuard) return;

        DropWatch();
        M_Speed = Mathf.Lerp(M_Speed, maxSpeed, Time.deltaTime);
        // The setter call above refreshes xm, so it must come before this move.
        transform.position += m_Vect;
    }

    //判断当前下落状态
    void DropWatch()
    {
        if (!IsGround)
        {
            // dropSpeed falls by deltaTime per frame down to about -0.3; at 60 fps a jump's 0.3
            // reaches its peak after about 18 frames.
            dropSpeed = dropSpeed < -0.3f ? -0.3f : dropSpeed - Time.deltaTime;

            // Falling below y = -10 loses the game only for the last runner; otherwise this one is
            // removed, the first remaining runner becomes GM.gm.player and the count is lowered.
            if (transform.position.y <= -10 && !GM.gm.IsOver)
            {
                if(GM.gm.players.Count == 1)
                {
                    GM.gm.IsDefeat = true;
                    UM.um.StartBlackBGFade(true,Language.dieByPerson[SysData.languageId]);
                    AdsManager.adsHelper.OnIntersClick(gameObject.GetLoadSceneId().ToString());
                }
                else
                {
                    GM.gm.players.Remove(this);
                    GM.gm.player = GM.gm.players[0];
                    UM.um.person--;
                    Destroy(gameObject);
                }
            }
        }
        else
        {
            if (locLayer == "Road")
            {
                gameObject.layer = LayerMask.NameToLayer("Player");
                // Each place in the line draws 15 lower, so followers appear behind; ForRoad
                // orders start at 95.
                gameObject.SortLayer(-(mIndex * 15));
            }
            else if (locLayer == "ForRoad")
            {
                gameObject.layer = LayerMask.NameToLayer("ForPlayer");
                gameObject.SortLayer((95 - mIndex * 15));
            }

            // On landing with no upward step left, jump, flight and slide end, and a small
            // downward step keeps the runner pressed to the ground.
            IsFly = dropSpeed <= 0 ? false : IsFly;
            IsJump = dropSpeed <= 0 ? false : IsJump;
            IsAutoDrop = dropSpeed <= 0 ? false : IsAutoDrop;
            dropSpeed = dropSpeed <= 0 ? -0.005f : dropSpeed;
        }

    }

    public string GetLocLayer()   //获取人物所在图层
    {
        if(IsDead)
        {
            locLayer = "UI";
        }
        else if(IsAutoDrop)
        {
            locLayer = "ForRoad";
        }
        else if(IsFly || IsDrop)
        {
            // Between y -3 and -1 the previous layer is kept.
            if (transform.position.y >= -1)
                locLayer = "Road";
            else if (transform.position.y <= -3)
                locLayer = "ForRoad";
        }

        return locLayer;
    }

    public bool IsState(params string[] stateName)  //判断当前动画状态
    {
        bool result = false;

        for (int i = 0; i < stateName.Length; i++)
        {
            // Names are matched as full paths in Base Layer; the first match returns true.
            stateName[i] = $"Base Layer.{stateName[i]}";
            if (m_AnimInfo.IsName(stateName[i]))
            {
                result = true;
                break;
            }
            result = false;
        }

        return result;
    }

    public void OnClick()   //跳跃按钮点击事件
    {
        if (IsDead) return;

        if (IsState("Run", "Walk", "Idle"))
        {
            IsJump = true;
            dropSpeed = 0.3f;
        }
        else if (IsState("Jump"))
        {
            IsJump = false;
            dropSpeed = 0.35f;
            IsFly = true;
        }
    }

    public void OnSlide()
    {
        if (IsDead) return;

        if (IsState("Run", "Walk", "Idle"))
        {
            IsAutoDrop = true;
            dropSpeed = 0.1f;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag("EndJump"))
        {
            IsFly = true;
            dropSpeed = 0.3f;
            M_Speed = 15;
            if(!GM.gm.IsOver)
            {
                GM.gm.IsOver = true;
            }
        }
    }
}
