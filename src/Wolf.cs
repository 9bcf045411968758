/*
 * Wolf trap: when woken it plays one of two growls, then each frame its speed eases toward
 * maxSpeed, it falls when off the ground, and it moves left. If a jumping or flying player hits
 * it, the wolf stops, hops upward and dies; any other living player it touches dies instead.
 * Create and reset bring it back alive and still.
 */
using UnityEngine;
public class Wolf : BaseTrap
{
    [SerializeField] private float maxSpeed;

    private float m_Speed;
    /// <summary>
    /// The step is per frame, not scaled by time: a speed of 10 moves 0.2 units left each frame.
    /// </summary>
    public float M_Speed { get { return m_Speed; } set { m_Speed = value; xm = -value * 0.02f; } }

    private float xm;
    private float ym;

    private Vector3 m_vect { get { return new Vector3(xm, ym, 0); } }
    private CapsuleCollider2D m_Collider { get { return GetComponent<CapsuleCollider2D>(); } }
    /// <summary>
    /// Ground checks use UI once dead, Road at or above y -2, and ForRoad below.
    /// </summary>
    private string locLayer { get { return IsDead ? "UI" : transform.position.y >= -2 ? "Road" : "ForRoad"; } }

    private bool isDead = false;
    private bool isGround
    {
        get
        {
            if (transform.GetYAwayRoad(0.6f, locLayer) < 0.1f)
            {
                return true;
            }

            return false;
        }
    }

    private bool IsDead { get { return isDead; } set { isDead = value; m_anim.SetBool("IsDead", value); m_Collider.isTrigger = value; } }

    public override void AwakeSet() //重写狼的唤醒行为
    {
        IsAwake = true;          //唤醒为真
        AM.Play("MonsterAudio", $"Musics/WolfAwake{Random.Range(1,3)}",false,1);
    }

    public override void UpdatePerFrame()   //重写实例化类的每帧执行行为，让狼朝向玩家加速
    {
        if (IsAwake)        //如果是唤醒状态
        {
            // The fixed 0.05 factor per frame makes acceleration depend on frame rate. A dead wolf
            // stays stopped.
            M_Speed = Mathf.Lerp(M_Speed, IsDead ? 0 : maxSpeed, 0.05f);  //陷阱的速度用线性插值换算，逐渐接近maxSpeed
            IsGroundWatch();                 //判断是否连续下落
            transform.position += m_vect;   //让狼朝理想状态加速，但小于maxSpeed
        }
    }

    private void IsGroundWatch()  //判断狼是否处于下落状态
    {
        if (!isGround)   //如果不处于草地上
        {
            // ym drops by deltaTime per frame and is held at -0.3 once it reaches it.
            ym = ym > -0.3f ? ym - Time.deltaTime : -0.3f;  //动态高度逐渐向下降
        }
        else      //如果处于草地上
        {
            gameObject.SortLayer(locLayer == "Road" ? 0 : 95);

            // Only downward motion is cancelled on landing, so a positive ym from the death hop is
            // kept.
            if (ym <= 0)
            {
                ym = 0;             //动态高度不变化
            }
        }
    }

    public override void OnCreate()     //创建时的重写方法
    {
        base.OnCreate();
        M_Speed = 0;        //狼的速度设为0
        ym = 0;             //动态高度设为0
        // Only creation sets order 95; after a reset IsGroundWatch sets it on its first grounded
        // frame after waking.
        gameObject.SortLayer(95);
        IsDead = false;     //未死亡
    }

    public override void OnReset()      //重置时的重写方法
    {
        base.OnReset();
        M_Speed = 0;        //狼的速度设为0
        ym = 0;         //动态高度设为0
        IsDead = false;     //未死亡

    }

    //碰撞检测函数
    void OnCollisionEnter2D(Collision2D other)
    {
        //如果碰撞到的是玩家
        if (other.collider.CompareTag("Player"))
        {
            Player player = other.collider.GetComponent<Player>();
            if (player.IsDead) return;
            //如果碰到的是处于跳跃或飞行状态的玩家时
            if (player.IsJump || player.IsFly )
            {
                M_Speed = 0;   //跳的过程中，狼速度等于0
                // With speed zeroed and the Lerp target 0 while dead, it stays in place
                // horizontally while drifting up; IsDead also turns its collider into a trigger.
                ym = 0.3f;    //设置一目前道具动态高度，制造狼死亡前悬浮的效果
                gameObject.SortLayer(150);
                IsDead = true;     //将实例化对象设为死亡状态
            }
            else     //如果不是处于跳跃状态的玩家时
            {
                player.IsDead = true;     //将玩家实例化对象设为死亡状态
                AM.Play("MonsterAudio", "Musics/WolfAttack", false, 1);
            }
        }
    }
}
