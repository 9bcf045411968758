/*
 * Builds a random ground segment as a 2D polygon: a jagged top edge of vectnum points above a flat
 * bottom. It is rendered as a triangle mesh, with an optional LineRenderer outline and an
 * EdgeCollider2D. DefaultSet must be called first to size the arrays and renderers. MeshBound then
 * fills the points in local space relative to the transform's current position, and AddOutline and
 * AddEdge2D copy those points into their components. Moving the transform before MeshBound is how
 * a segment is relocated.
 */
using UnityEngine;


/// <summary>
/// 构建多边网格
/// (MeshFilter) 指定我们需要绘制的网格
/// (MeshRenderer) 指定我们需要绘制的材质
/// </summary>
public class PolyMesh2D : MonoBehaviour {

	public enum OutlingType
	{
		up,
		down,
		all
	}	

	//MeshFilter 控制组件显示的图形Mesh  
	public int vectnum;
	private MeshFilter meshFilter;
	//MeshRenderer 决定这个材质在什么地方与理由什么Shader来渲染
	private MeshRenderer meshrender;
	private Mesh mesh;
	//方框的线渲染
	private LineRenderer myline;
	/// <summary>
	/// 对应mesh的边线点数组
	/// </summary>
	public Vector2[] toppoints { get; set; }
	public Vector2[] botpoints { get; set; }
	public Vector2[] roundpoints { get; set; }

	/// <summary>
	/// World position of the top edge's last point; it is correct only while toppoints are local,
	/// since WorldPoints converts them in place.
	/// </summary>
	public Vector2 lastpoint {
		get { return toppoints[toppoints.Length - 1] + transform.position.IgnoreZAxis(); } 
	}

	/// <summary>
	/// Mesh对应的三角形数组
	/// </summary>
	public Vector3[] mvertices { get; set; }
	public int[] mtriangles { get; set; }


	public float wide {
		get { return toppoints[toppoints.Length - 1].x - toppoints[0].x; }
	}

	public void DefaultSet(int vectnum,Material mat,int sortingOrder = 0,string sortingLayerName="Default"){
		this.vectnum = vectnum;
		toppoints = new Vector2[vectnum];
		botpoints = new Vector2[vectnum];
		roundpoints = new Vector2[vectnum * 2 + 1];
		// vectnum - 1 quads of two triangles, six vertices each, so 14 points give 78 vertices.
		// Vertices are not shared, so the triangle indices are just 0 to n-1.
		mvertices = new Vector3[vectnum * 6 - 6];
		mtriangles = new int[mvertices.Length];

		meshFilter = transform.GetOrAddComponent<MeshFilter>();
		meshrender = transform.GetOrAddComponent<MeshRenderer>();
		mesh = meshFilter.mesh;
		meshrender.material = mat;
		meshrender.sortingLayerName = sortingLayerName;
		meshrender.sortingOrder = sortingOrder;
	}

	public void MeshBound(float xmin,float xmax,float ymin,float ymax,float maxheight,float topY = 0f,float deepY = -3f)
	{
		float newy = 0f;
		// Points start in world space from the transform position and are made local after the
		// loop, so topY and deepY are world heights.
		botpoints[0] = toppoints[0] = transform.position;
		botpoints[0].y = -maxheight;

		for(int i=1;i<vectnum;i++){
			// Bounces the edge: if the previous point is above topY the step is non-positive, and
			// below deepY it is non-negative. For example, a segment starting at y -2 with deepY
			// -1 steps up by 0 to 0.5 and is then clamped to -1.
			newy = toppoints[i - 1].y > topY ? Random.Range(ymin, 0f) : toppoints[i - 1].y < deepY ? Random.Range(0f, ymax) : Random.Range(ymin, ymax);
			toppoints[i] = toppoints[i - 1] + Vector2.right * Random.Range(xmin, xmax) + Vector2.up * newy;
			toppoints[i].y = toppoints[i].y < deepY ? deepY : toppoints[i].y > topY ? topY : toppoints[i].y;
			botpoints[i] = toppoints[i];
			botpoints[i].y = -maxheight;
		}

		for(int i=0;i<vectnum;i++){
			toppoints[i] -= transform.position.IgnoreZAxis();
			botpoints[i] -= transform.position.IgnoreZAxis();
		}

		for(int i=0;i<roundpoints.Length;i++){
			if(i < toppoints.Length){
				roundpoints[i] = toppoints[i];
			}else if(i == roundpoints.Length - 1){
				roundpoints[i] = toppoints[0];
			}else{
				// Walks the bottom edge backward. With 14 points, index 14 takes botpoints[13] and
				// index 27 takes botpoints[0]; the final index 28 repeats toppoints[0] to close
				// the loop.
				roundpoints[i] = botpoints[botpoints.Length * 2 - i - 1];
			}
		}
			
		for(int i=0;i<vectnum;i++){
			// Stops at the last quad, because each quad also reads point i+1.
			if((i * 6) > mvertices.Length - 6)break;
			mvertices[i * 6] = botpoints[i];
			mvertices[i * 6 + 1] = toppoints[i];
			mvertices[i * 6 + 2] = toppoints[i+1]; 
			mvertices[i * 6 + 3] = botpoints[i];
			mvertices[i * 6 + 4] = toppoints[i+1]; 
			mvertices[i * 6 + 5] = botpoints[i+1]; 
		}
		for(int i =0;i<mvertices.Length;i++){
			mtriangles[i] = i;
		}

		mesh.Clear();
		mesh.vertices = mvertices;
		mesh.triangles = mtriangles;
		//根据顶点位置重绘边界
		mesh.RecalculateBounds();
	}

	//线框的两侧重置
	public void AddOutline(float linewide,Material lineMat,OutlingType ctype = OutlingType.up){
		// Width, material and sorting are set only when the line is first created; later calls
		// just rewrite the positions.
		if(myline == null){
			myline = gameObject.AddComponent<LineRenderer>();
			myline.material = lineMat;
			myline.startWidth = myline.endWidth = linewide;
			// Local space, because the points are stored relative to the transform.
			myline.useWorldSpace = false;
			myline.sortingLayerName = meshrender.sortingLayerName;
			myline.sortingOrder = meshrender.sortingOrder;
		}
		switch (ctype) {
		case OutlingType.up:
			myline.positionCount = toppoints.Length;
			for (int i = 0; i < myline.positionCount; i++) {
				myline.SetPosition (i, toppoints [i]);
			}
			break;
		case OutlingType.down:
			myline.positionCount = botpoints.Length;
			for (int i = 0; i < myline.positionCount; i++) {
				myline.SetPosition (i, botpoints [i]);
			}
			break;
		case OutlingType.all:
			myline.positionCount = roundpoints.Length;
			for (int i = 0; i < myline.positionCount; i++) {
				myline.SetPosition (i, roundpoints [i]);
			}
			break;
		}
	}

	public void AddEdge2D(bool isTrigger = false,OutlingType ctype = OutlingType.up){
		var edge = transform.GetOrAddComponent<EdgeCollider2D> ();
		edge.isTrigger = isTrigger;
		switch (ctype) {
		case OutlingType.up:
			edge.points = toppoints;
			break;
		case OutlingType.down:
			edge.points = botpoints;
			break;
		case OutlingType.all:
			edge.points = roundpoints;
			break;
		}
	}

	/// <summary>
	/// Adds the position into the passed array itself and returns that same array, so passing
	/// toppoints changes the stored edge until the next MeshBound.
	/// </summary>
	public Vector2[] WorldPoints(Vector2[] localpoints){
		for(int j=0;j<localpoints.Length;j++){
			localpoints [j] += transform.position.IgnoreZAxis ();
		}
		return localpoints;
	}
}
