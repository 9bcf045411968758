/*
 * Runs one level of a side-scroller. It builds two ground strips out of procedural polygon meshes
 * and keeps recycling their two segments ahead of the camera. Along each new segment it scatters
 * pooled grass, items and traps. A camera anchor (moveTran) only ever advances toward the first
 * spawned player, and its per-frame x step is published as camVect for parallax scrolling. Start
 * must build the meshes before the pools, because the first objects are placed on those meshes,
 * and setting IsOver or IsDefeat halts the level's coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GM : MonoBehaviour {
    /// <summary>
    /// Set in Awake to this component; SceneMove reads IsNight, IsDefeat, IsOver and camVect
    /// through it, so it is null until this object has awoken.
    /// </summary>
    public static GM gm;


    [SerializeField] private SpriteRenderer nightSpr;
    [SerializeField] private Vector3 playerDefaultPos;

    /// <summary>
    /// The first player spawned by CreatePlayer; the camera follows it and distance is measured
    /// from it.
    /// </summary>
    public Player player { get; set; }

    private bool isNight = false, isOver = false, isDefeat = false;


    /// <summary>
    /// Progress counter: player x divided by 5 and floored, never below 0. For example, x = 12.3
    /// gives 2 and x = -4 gives 0. It returns 0 before a player exists.
    /// </summary>
    private int distance{
		get{
            if(player == null)
            {
                return 0;
            }
            return Mathf.FloorToInt(player.transform.position.x / 5) < 0 ? 0 : Mathf.FloorToInt(player.transform.position.x / 5);
		} 
	}

    /// <summary>
    /// 能否结束当前场景
    /// </summary>
    public bool NeedEnd{
		get{
			// The test is strictly above 200, so the player must reach x >= 1005; once this turns
			// true, CheckForMeshCreate stops extending the roads.
			if(distance > 200){
				return true;
			}
			return false;
		}
	}

    public bool IsNight
    {
        get
        {
            return isNight;
        }
        set
        {
            isNight = value;
            // Every assignment, including false, starts a new fade that first snaps the night
            // sprite to the opposite alpha; Start uses this to fade from full night to day.
            StartCoroutine(NightSkyLerp(value));
        }
    }

    /// <summary>
    /// 基地被攻破??
    /// </summary>
    public bool IsDefeat
    {
        get
        {
            return isDefeat;
        }
        set
        {
            isDefeat = value;
            // Only a true value records the game-over analytics and halts every coroutine on this
            // object (road generation, night fade, player spawning) and on UM.
            if (value)
            {
                InnerAnalytics.AnalytyOnGameOver();
                InnerAnalytics.ClearTempInfo();
                StopAllCoroutines();
                UM.um.StopAllCoroutines();
            }
        }
    }

    /// <summary>
    /// 游戏结束
    /// </summary>
    public bool IsOver
    {
        get
        {
            return isOver;
        }
        set
        {
            isOver = value;
            // Records the day and analytics, halts this object's coroutines including road
            // generation, then starts SceneTran; SceneTran is started after StopAllCoroutines so
            // it is not stopped with the others.
            if (value)
            {
                InnerAnalytics.AddDay();
                InnerAnalytics.AnalytyOnGameOver();
                SysData.day++;
                StopAllCoroutines();
                StartCoroutine(SceneTran());
            }
        }
    }

    private void Awake()
    {
        // GetComponent<GM>() on its own object returns this instance.
        gm = GetComponent<GM>();
    }

    void Start(){
        // Order matters. MeshDefaultSet builds the roads that ItemDefaultSet reads. CreatePlayer
        // assigns player before its first yield, so player is set before Update first calls
        // CameraFollowPlayer.
        IsNight = false;
        MeshDefaultSet ();
		StartCoroutine(CreatePlayer (playerDefaultPos));
		ItemDefaultSet ();
        AdsManager.adsHelper.init();
	}
        /// <summary>
        /// Camera anchor moved by CameraFollowPlayer and compared against the road ends in
        /// CheckForMeshCreate.
        /// </summary>
        public Transform moveTran;
        [HideInInspector]
        public float camVect;

        private float m_Speed;
        Vector3 targetPos;
	Vector3 camNextPos;
	void Update(){
        if (IsOver || IsDefeat)
        {
            camVect = 0;
            return;
        }
		CameraFollowPlayer ();
	}

    private IEnumerator NightSkyLerp(bool setBool)
    {
        // Counts 300 frames, not seconds. Each frame closes 2% of the remaining gap, so after 300
        // frames about 0.98^300 ≈ 0.002 of the gap is left and alpha ends near, not exactly at,
        // the target.
        float timer = 300;
        float sprAlpha = setBool? 0 : 1;
        float targetAlpha = setBool ? 1 : 0;
        nightSpr.color = new Color(1,1,1,sprAlpha);
        while (timer > 0)
        {
            sprAlpha = Mathf.Lerp(sprAlpha, targetAlpha, 0.02f);
            nightSpr.color = new Color(1, 1, 1, sprAlpha);
            timer--;
            yield return 0;
        }
    }

    IEnumerator SceneTran(){
		// One-second pause before loading scene index 1.
		yield return new WaitForSeconds (1f);
		gameObject.LoadScene(1);
	}

	private void CameraFollowPlayer(){
		targetPos = player.transform.position;
		// Target x is clamped to the anchor's current x, so the camera never moves backward when
		// the player falls behind.
		targetPos.x = targetPos.x < moveTran.position.x ? moveTran.position.x : targetPos.x;
		// y is pinned to 0, so MoveTowards also pulls the anchor onto the horizontal line.
		targetPos.y = 0;

		// Negative player speed counts as 0, which stops the camera rather than reversing it; the
		// camera moves at the player's speed, not at a fixed catch-up rate.
		m_Speed = player.M_Speed < 0f ? 0f : player.M_Speed;

		camNextPos = Vector3.MoveTowards (moveTran.position, targetPos, m_Speed * Time.deltaTime);
		// Taken before the assignment below, since it is the difference between the new and old x.
		camVect = camNextPos.x - moveTran.position.x;
		moveTran.position = camNextPos;

    }




    private void ItemDefaultSet(){
		// Each pool preloads 100 inactive instances; both trap pools load the same prefab path but
		// wrap it in different types.
		poolUpTraps = new PoolManager<GameTrap> (Prefabs.traps, 100,true);
        poolDownTraps = new PoolManager<ForTrap>(Prefabs.traps, 100,true);
        poolGrass = new PoolManager<ItemGrass> (Prefabs.grass, 100,true);
		poolBotton = new PoolManager<ItemBotton> (Prefabs.botton,100,true);
        poolUpItem = new PoolManager<ItemBlock>(Prefabs.upItem, 100, true);
        poolDownItem = new PoolManager<ItemBlock>(Prefabs.downItem, 100, true);
        poolSubItem = new PoolManager<GameItem>(Prefabs.subItem, 100, true);

        // Fills both starting segments of each road. WorldPoints shifts toppoints in place, so
        // this must run after MeshDefaultSet has read lastpoint.
        CreateBackObjs (gameRoad [0].WorldPoints (gameRoad [0].toppoints));
		CreateBackObjs (gameRoad [1].WorldPoints (gameRoad [1].toppoints));

        CreateForObjs (gameForRoad [0].WorldPoints (gameForRoad [0].toppoints));
		CreateForObjs (gameForRoad [1].WorldPoints (gameForRoad [1].toppoints));
    }

	public PoolManager<GameTrap> poolUpTraps;
	public PoolManager<ForTrap> poolDownTraps;
	public PoolManager<ItemGrass> poolGrass;
	public PoolManager<ItemBotton> poolBotton;
    public PoolManager<GameItem> poolSubItem;

    public PoolManager<ItemBlock> poolUpItem;
    public PoolManager<ItemBlock> poolDownItem;
    private void CreateBackObjs(Vector2[] pos){
		Vector3 cPos = Vector3.zero;
		// Skips the first and last top point; with 14 points the indices run 1 to 12. Each point
		// has a 40% chance of a grass cluster; otherwise, on even indices, there is a 70% chance
		// of an item.
		for(int i=1;i<pos.Length - 1;i++){
			cPos = pos [i];
			if(Random.value >= 0.6f){
				CreateGrass (cPos,pos [pos.Length - 1],3);
			}else if (i % 2 == 0 && Random.value >= 0.3f) {
                CreateUpItem(cPos);
			}
			// No traps within the first 25 units. Beyond that, indices 6 and 12 get 0 to 2 traps,
			// since Random.Range on ints excludes 3.
			if (cPos.x > 25f) {
				if (i%6 == 0){
					CreateUpTrap (cPos, pos [pos.Length - 1], Random.Range (0, 3));
				}
			}

		}
	}
	private void CreateForObjs(Vector2[] pos){
		Vector3 cPos = Vector3.zero;
		// Trims two points at each end, so with 14 points indices 2 to 11 are used. Items appear
		// on even indices 30% of the time, and only index 6 can carry traps, 1 or 2 of them.
		for(int i=2;i<pos.Length - 2;i++){
			cPos = pos [i];
			if(i % 2 == 0 && Random.value >= 0.7f){
                CreateDownItem(cPos);
            }
			if (cPos.x > 25f) {
				if (i%6 == 0){
					CreateDownTrap (cPos, pos [pos.Length - 1], Random.Range (1, 3));
				}
			}
		}
	}

	private void CreateGrass(Vector2 cPos,Vector2 mPoint,int num){
		for(int i=0;i<num;i++){
			// Once 100 have been issued, the pool hands back its earliest instance. The layer name
			// passed matches the road layers set in MeshDefaultSet.
			poolGrass.New (cPos.SetYAwayRoad (0f, 500f, 800f, "Road"));
			cPos += Vector2.right * Random.Range (0f, 1.5f);
			// Checked after stepping, so no piece is placed past the segment's last point
			// (mPoint).
			if(cPos.x > mPoint.x)break;
		}
	}

	private void CreateUpTrap(Vector2 cPos,Vector2 mPoint,int num){
		for(int i=0;i<num;i++){
			poolUpTraps.New(cPos.SetYAwayRoad(0f, 500f, 800f, "Road"));
			// Traps are spaced 4 units apart.
			cPos += Vector2.right * 4;
			if(cPos.x > mPoint.x)break;
		}
	}

	private void CreateDownTrap(Vector2 cPos,Vector2 mPoint,int num){
		for(int i=0;i<num;i++){
			poolDownTraps.New(cPos.SetYAwayRoad(0f, 500f, 800f, "ForRoad"));
			cPos += Vector2.right * 4;
			if(cPos.x > mPoint.x)break;
		}
	}

	private void CreateBotton(Vector2 cPos,Vector2 mPoint,int num){
		for(int i=0;i<num;i++){
			poolBotton.New(cPos.SetYAwayRoad(-0.1f, 500f, 800f, "ForRoad"));
			cPos += Vector2.right * Random.value;
			if(cPos.x > mPoint.x)break;
		}
	}

    private void CreateUpItem(Vector2 cPos)
    {
        poolUpItem.New(cPos.SetYAwayRoad(-0.2f, 500f, 800f, "Road"));
    }

    private void CreateDownItem(Vector2 cPos)
    {
        poolDownItem.New(cPos.SetYAwayRoad(-0.2f, 500f, 800f, "ForRoad"));
    }




    [SerializeField]
    private Material meshMat,lineMat;
	/// <summary>
	/// Two segments per strip, used alternately; roadIndex and forIndex mark which one is recycled
	/// next.
	/// </summary>
	private PolyMesh2D[] gameRoad;
	private PolyMesh2D[] gameForRoad;
	[SerializeField]
	private Vector3 mathPoint = new Vector3 (-3.15f, -2, 0),forPoint = new Vector3 (-3.15f, -5, 0);
	private int roadIndex,forIndex;
	private void MeshDefaultSet(){
        gameRoad = new PolyMesh2D[2];
        gameForRoad = new PolyMesh2D[2];
		GameObject roadPack = new GameObject ("RoadPack");
		for(int i=0;i<2;i++){
			gameRoad[i] = new GameObject(string.Format("Road0{0}",i)).AddComponent<PolyMesh2D> ();
			gameRoad[i].gameObject.tag = "Road";
            gameRoad[i].gameObject.layer = LayerMask.NameToLayer("Road");
			// The second segment starts after a gap of 8, 12 or 16 units: Random.Range(2,5) on
			// ints gives 2 to 4, times 4.
			gameRoad[i].transform.position = i == 0 ? mathPoint : mathPoint + Vector3.right * Random.Range (2, 5) * 4f;
            // 14 points per segment; the front strip's higher sorting order (100 versus 1) draws
            // it over the main strip.
            gameRoad[i].DefaultSet (14, meshMat, 1, "Default");
			// x steps of 3 to 5 and y steps of -0.5 to 0.5, kept between -1 and 1.5; the bottom
			// edge sits at y = -50.
			gameRoad [i].MeshBound (3f, 5f, -0.5f, 0.5f, 50,1.5f,-1);
			gameRoad [i].AddOutline (0.1f, lineMat,PolyMesh2D.OutlingType.all);
			gameRoad [i].AddEdge2D ();
			// Read here, before WorldPoints shifts toppoints into world space; after that shift,
			// lastpoint would add the position twice.
			mathPoint = gameRoad [i].lastpoint;

			gameForRoad[i] = new GameObject(string.Format("Road1{0}",i)).AddComponent<PolyMesh2D> ();
			gameForRoad[i].gameObject.tag = "Road";
            gameForRoad[i].gameObject.layer = LayerMask.NameToLayer("ForRoad");
			// The front strip gap is 4 or 8 units.
			gameForRoad[i].transform.position = i == 0 ? forPoint : forPoint + Vector3.right * Random.Range (1, 3) * 4f;
            gameForRoad[i].DefaultSet(14, meshMat,100,"Default");
			// The front strip is kept between y -5 and -3.5.
			gameForRoad[i].MeshBound(3f, 5f, -0.5f, 0.5f, 50, -3.5f, -5);
			gameForRoad[i].AddOutline(0.1f, lineMat,PolyMesh2D.OutlingType.all);
			gameForRoad[i].AddEdge2D ();
			forPoint = gameForRoad [i].lastpoint;

			gameRoad [i].transform.parent = roadPack.transform;
			gameForRoad [i].transform.parent = roadPack.transform;
		}
		StartCoroutine (CheckForMeshCreate ());
	}

	/// <summary>
	/// create roads and traps,grass infinitely 
	/// </summary>
	/// <returns>The for mesh create.</returns>
	IEnumerator CheckForMeshCreate(){
		// Polls every 0.1 s. When the camera comes within 25 units of a strip's end, the other
		// segment is moved past that end and regenerated, so the two segments leapfrog. For
		// example, with roadIndex 0, segment 0 is rebuilt after segment 1's end, and roadIndex
		// becomes 1.
		while(!NeedEnd){
			yield return new WaitForSeconds (0.1f);
			if(DisMatch(moveTran.position,mathPoint,25f)){
                gameRoad[roadIndex].transform.position = mathPoint + Vector3.right * Random.Range(2, 5) * 4f;
				gameRoad[roadIndex].MeshBound(3f, 5f, -0.5f, 0.5f, 50,1.5f,-1);
				gameRoad[roadIndex].AddOutline(0.1f, lineMat, PolyMesh2D.OutlingType.all);
				gameRoad[roadIndex].AddEdge2D();
				// Same ordering rule: lastpoint is read before CreateBackObjs calls WorldPoints.
				mathPoint = gameRoad[roadIndex].lastpoint;
				CreateBackObjs(gameRoad[roadIndex].WorldPoints(gameRoad[roadIndex].toppoints));
				roadIndex++;
				roadIndex = roadIndex % 2;
			}
			if(DisMatch(moveTran.position,forPoint,25f)){
                gameForRoad[forIndex].transform.position = forPoint + Vector3.right * Random.Range(1, 3) * 4f;
                gameForRoad[forIndex].MeshBound(3f, 5f, -0.5f, 0.5f, 50, -3.5f, -5);
				gameForRoad[forIndex].AddOutline(0.1f, lineMat, PolyMesh2D.OutlingType.all);
				gameForRoad[forIndex].AddEdge2D();
				forPoint = gameForRoad[forIndex].lastpoint;
				CreateForObjs (gameForRoad [forIndex].WorldPoints (gameForRoad [forIndex].toppoints));
				forIndex++;
				forIndex = forIndex % 2;
			}
		}

		// After generation stops, the end marker goes on whichever strip reaches further right,
		// using that strip's layer.
		if(forPoint.x > mathPoint.x){
			GameObject end = Extensions.LoadRes(forPoint, Prefabs.sceneEnd);
			end.SortLayer(101, "Default", Extensions.SortMode.Decrease);
            end.layer = LayerMask.NameToLayer("ForRoad");
		}else{
            GameObject end = Extensions.LoadRes(mathPoint, Prefabs.sceneEnd);
			end.SortLayer(15, "Default", Extensions.SortMode.Decrease);
            end.layer = LayerMask.NameToLayer("Road");
		}
	}
	/// <summary>
	/// 是否到达对应镜头边界
	/// </summary>
	private bool DisMatch(Vector2 from,Vector2 to,float dis){
		// Only x is compared, and a negative gap also counts, so the result stays true once the
		// camera has passed the point.
		if(to.x - from.x <= dis){
			return true;
		}
		return false;
	}

	[HideInInspector]
	public List<Player> players=new List<Player>();
	/// <summary>
	/// The first instance is assigned synchronously; the other UM.um.person - 1 members spawn at
	/// the same position 0.3 s apart. With person 1 or less, only one player exists.
	/// </summary>
	public IEnumerator CreatePlayer (Vector3 pos){
        Player _player = Extensions.LoadRes(pos, Prefabs.player).GetComponent<Player>();
        player = _player;
		players.Add(_player);
		int num = UM.um.person - 1;
        
        while(num > 0){
			yield return new WaitForSeconds (0.3f);
            _player = Extensions.LoadRes(pos, Prefabs.player).GetComponent<Player>();
            players.Add(_player);
			num--;
		}
	}

	public IEnumerator PlayerJumpOrder(){
		int countP = 0;
		// Triggers each player in spawn order, 0.2 s apart, so the group jumps as a staggered
		// line; Count is rechecked, so players added during the loop are included.
		while (countP < players.Count) {
			players[countP].OnClick ();
				countP++;
			yield return new WaitForSeconds (0.2f);
		}
	}
	public IEnumerator PlayerDropOrder(){
		
		int countP = 0;
		// Same staggered order as PlayerJumpOrder, calling OnSlide instead.
		while (countP < players.Count) {
			players [countP].OnSlide ();
			countP ++;
			yield return new WaitForSeconds (0.2f);
		}
	}
}
