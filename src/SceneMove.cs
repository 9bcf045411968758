/*
 * Scrolls a background object horizontally in step with the camera's per-frame movement
 * (GM.gm.camVect). Once the object leaves a ±createdis band, it wraps around using a rule chosen
 * by its type. The sun also drifts on its own, and on wrapping it turns on night and starts a
 * battle event through UM. Movement pauses after defeat, after the level ends, and while
 * SysData.isGuard is false.
 */
using UnityEngine;

public class SceneMove : MonoBehaviour {
    [SerializeField]
    enum MoveDir
    {
        Right=0,
        Left = 2,
    }
    enum ObjType
    {
        Normal, ForObj,Cloud,Dragon,Sun
    }

	[SerializeField]
	private ObjType objType;
	[SerializeField]
	private float mspeed;
    [SerializeField]
    private float addSpeed;
    private float cSpeed;
    [SerializeField]
    private float createdis = 25.5f;

    [SerializeField]
    private MoveDir moveDir = MoveDir.Left;

    /// <summary>
    /// Maps Right to -1 and Left to 1; ObjMove moves along Vector3.left, so Left objects slide left
    /// as the camera advances.
    /// </summary>
    private int dirParam
    {
        get
        {
            return (int)moveDir - 1;
        }
    }

    private SpriteRenderer spr
    {
        get
        {
            return GetComponent<SpriteRenderer>();
        }
    }


	private void Start(){
		switch(objType){
		case ObjType.Normal:
                break;
            case ObjType.ForObj:
                break;
            case ObjType.Cloud:
			// Clouds get a random opacity from 0.5 to 1.
			spr.color = new Color (1, 1, 1, Random.Range(0.5f, 1));
			break;
		case ObjType.Dragon:
			break;
		case ObjType.Sun:
			break;
		}
	}

    private void Update()
    {
        // The sun stays still during the night.
        if(objType == ObjType.Sun && GM.gm.IsNight)
        {
            return;
        }


        ObjMove();
    }

	private void ObjMove(){
        if (GM.gm.IsDefeat || GM.gm.IsOver || !SysData.isGuard) return;

        // Overwrites the serialized value each frame: only the sun gets an extra 0.4 units per
        // second of drift.
        addSpeed = objType == ObjType.Sun ? Time.deltaTime * 0.4f : 0f;
        cSpeed = (GM.gm.camVect * mspeed + addSpeed) * dirParam;
        transform.localPosition += cSpeed * Vector3.left;
        if (transform.localPosition.x <= -createdis && moveDir == MoveDir.Left)
        {
            NewPosMath();
        }
        else if (transform.localPosition.x >= createdis && moveDir == MoveDir.Right)
        {
            NewPosMath();
        }
	}
		
	private void NewPosMath(){
		switch(objType){
		case ObjType.Normal:
            // Jumps three band widths; with createdis 25.5, an object at -25.5 moves to 51.
            transform.localPosition += Vector3.right * dirParam * createdis * 3f;
			break;
		case ObjType.ForObj:
			transform.localPosition += Vector3.right * Random.Range (200f, 400f) * dirParam;
			// Placed 200 to 400 units ahead and randomly scaled between 2 and 2.5.
			transform.localScale = Vector3.one * Random.Range (2f, 2.5f);
			break;
		case ObjType.Cloud:
			// Clouds restart 25 to 32 units out on the side they enter from, at a random height of
			// 3 to 8.5.
			transform.localPosition = new Vector3 (Random.Range(25f,32f) * dirParam,Random.Range(3f,8.5f), 0f);
			break;
		case ObjType.Dragon:
			//Sprite Repeat  just like normal
                transform.localPosition += Vector3.right * dirParam * createdis * 3f;
			break;
		case ObjType.Sun:
                // Reflects the sun to the camera's other side, and passing the edge starts the
                // night and the battle event.
                transform.localPosition = new Vector3(-transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
                GM.gm.IsNight = true;
                UM.um.StartBattleEvent(5f);
            break;
		}
	}
}
