/*
 * Base component for traps: it wakes when the player is within trigDistance ahead of it on X and,
 * once awake, deactivates itself when the player is more than 40 units past it. Update does
 * nothing after game over or defeat; otherwise it runs PlayerCheck before the overridable
 * UpdatePerFrame. IsAwake is mirrored to the animator's IsAwake bool.
 */
using UnityEngine;
public class BaseTrap : MonoBehaviour
{
    private bool isAwake;       //是否被唤醒

    public float YtoRoad;       //陷阱到草地的高度
    public float trigDistance = 12;     //触发唤醒时触发X轴方向上的距离

    public Animator m_anim { get { return GetComponent<Animator>(); } }     //陷阱动画控制器
    /// <summary>
    /// Positive when the trap lies ahead of the player; a trap at x=20 with the player at x=10
    /// gives 10, which is inside the default trigDistance of 12.
    /// </summary>
    public float Xdis { get { return transform.position.x - GM.gm.player.transform.position.x; } }      //陷阱与玩家相距的X轴上的距离
    public float Ydis { get { return transform.position.y - GM.gm.player.transform.position.y; } }      //陷阱与玩家相距的Y轴上的距离
    public bool IsAwake { get { return isAwake; } set { isAwake = value; if (m_anim != null) m_anim.SetBool("IsAwake", value); } }   //是否被唤醒
    
    public virtual void Update()    //运动体自身的执行函数
    {
        if (GM.gm.IsOver || GM.gm.IsDefeat)
            return;

        PlayerCheck();      //检查玩家进行自身的唤醒操作

        UpdatePerFrame();   //每帧执行的可覆盖的函数
    }

    public virtual void UpdatePerFrame() //每帧执行的可覆盖代码
    { }

    public virtual void PlayerCheck()   //检查当前玩家相当与自身的距离
    {
        if (!IsAwake)       //如果当前未被唤醒
        { 
            if(Xdis > 0 && Xdis < trigDistance)   //如果玩家在自身前方的唤醒距离之内
            {
                AwakeSet();   //进行唤醒操作，该函数供派生类重写
            }
        }
        else
        {
            if (Xdis < -40)   //如果自身被唤醒后与玩家拉开一定范围
            {
                OnDelete();   //触发自身从场景中移除的行为
            }
        }
    }

    public virtual void AwakeSet() //唤醒行为，供派生类重写
    { }

    public virtual void OnCreate()    //自身被创建时该函数被执行
    {
        IsAwake = false;            //首次被创建时设置成未被唤醒
        // YtoRoad is added to the current position rather than assigned, so each call raises the
        // trap by that amount.
        transform.position += Vector3.up * YtoRoad; //调整高度
    }

    public virtual void OnReset()   //对象被重置状态后激活时该函数被执行
    {
        IsAwake = false;
        transform.position += Vector3.up * YtoRoad; //调整高度
    }

    public virtual void OnDelete() //自身被从场景中移除的行为
    {
        IsAwake = false;
        gameObject.SetActive(false);
    }
}
