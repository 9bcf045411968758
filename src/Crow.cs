/*
 * Crow trap: when woken it tilts 25 degrees, plays one of two wake sounds and, after 0.6 seconds,
 * starts flying down-left at a speed that eases toward maxSpeed. Touching a player who is not
 * jumping, flying or already dead kills that player. Create and reset put it back level and not
 * flying.
 */
using UnityEngine;
using System.Collections;
public class Crow : BaseTrap
{
    private bool needGo;
    [SerializeField] private float maxSpeed;
    private float m_Speed = 3f;
    private Vector3 m_Dir;

    public bool NeedGo        //判断乌鸦是否要向前飞行
    {
        get { return needGo; }
        set { needGo = value; m_anim.SetBool("NeedGo", value); }
    }

    public override void AwakeSet()     //乌鸦的唤醒
    {
        IsAwake = true;      //唤醒状态置为真
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, 25));   //根据预定设置调整乌鸦的旋转
        StartCoroutine(WaitForGo());       //调用协同倒数，让乌鸦先行调整姿态，等待倒数结束后，开始飞行
        // Integer Random.Range excludes the upper bound, so this picks CrowAwake1 or CrowAwake2.
        AM.Play("MonsterAudio",$"Musics/CrowAwake{Random.Range(1,3)}",false, 1);
    }

    public override void UpdatePerFrame()   //帧函数――乌鸦朝玩家的方向飞行
    {
        gameObject.SortLayer(95);
        // A fixed factor of 0.5 halves the gap every frame regardless of frame time: from 3 toward
        // a maxSpeed of 10 it goes 6.5, 8.25, 9.13.
        m_Speed = Mathf.Lerp(m_Speed, maxSpeed, 0.5f);        //乌鸦的运动使用线性插值调整速度
        if(NeedGo)      //如果乌鸦需要攻击
        {
            transform.position += m_Dir.normalized * m_Speed * Time.deltaTime;   //沿向量方向飞行
        }
    }

    IEnumerator WaitForGo()      //隔0.6秒后设定乌鸦的飞行向量方向，朝左下方飞行攻击玩家
    {
        yield return new WaitForSeconds(0.6f);
        // Rotating Vector3.left by 25 degrees about Z gives roughly (-0.91, -0.42, 0), down and to
        // the left, matching the body tilt.
        m_Dir = Quaternion.Euler(new Vector3(0, 0, 25)) * Vector3.left;
        NeedGo = true;
    }

    public override void OnCreate()     //重写的创建函数
    {
        base.OnCreate();
        NeedGo = false;      //乌鸦设为不需要飞状态
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));    //重设乌鸦的角度
    }

    public override void OnReset()  //重写的重置函数
    {
        base.OnReset();
        NeedGo = false;
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
    }

    public override void OnDelete()     //重写的从场景中移除的函数
    {
        IsAwake = false;
        NeedGo = false;
        gameObject.SetActive(false);
    }

    //碰撞检测函数
    private void OnTriggerEnter2D(Collider2D other) //进入玩家触发器时自身的行为
    {
        if (other.CompareTag("Player"))     //如果是玩家
        {
            Player player = other.GetComponent<Player>();

            if (player.IsJump || player.IsFly || player.IsDead) return;    //如果是处于跳跃或飞行状态的玩家返回

            //玩家死亡
            player.IsDead = true;
            AM.Play("MonsterAudio", "Musics/CrowAttack", false, 1);
        }
    }
}
