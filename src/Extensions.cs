/*
 * Collects extension methods for Transform position setters, scene loading, PlayerPrefs with
 * defaults, plane geometry, Physics2D ground probes and renderer sorting. The geometry helpers
 * that take Vector3 drop y through IgnoreYAxis and work in the x–z plane. The preference helpers
 * store their receiver when a key is missing, so even a read creates the key. SortLayer calls
 * SortRenderList to order renderers by their current sortingOrder and then renumbers them downward
 * from maxNum.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Extensions 自定义扩展方法
/// </summary>
public static class Extensions
{

    /// <summary>
    /// 忽略y轴返回矢量
    /// </summary>
    public static Vector2 IgnoreYAxis(this Vector3 vector3) => new Vector2(vector3.x, vector3.z);

    /// <summary>
    /// 忽略z轴返回矢量
    /// </summary>
    public static Vector2 IgnoreZAxis(this Vector3 vector3) => new Vector2(vector3.x, vector3.y);

    /// <summary>
    /// Transform.position returns a struct copy, so each setter rebuilds the whole vector and
    /// assigns it. The new position is the returned value.
    /// </summary>
    public static Vector3 SetPositionX(this Transform tran, float x) => tran.position = new Vector3(x, tran.position.y, tran.position.z);

    public static Vector3 SetPositionY(this Transform tran, float y) => tran.position = new Vector3(tran.position.x, y, tran.position.z);

    public static Vector3 SetPositionZ(this Transform tran, float z) => tran.position = new Vector3(tran.position.x, tran.position.y, z);

    /// <summary>
    /// The local variants write localPosition, which is relative to the parent rather than world
    /// space.
    /// </summary>
    public static Vector3 SetLocPositionX(this Transform tran, float x) => tran.localPosition = new Vector3(x, tran.localPosition.y, tran.localPosition.z);

    public static Vector3 SetLocPositionY(this Transform tran, float y) => tran.localPosition = new Vector3(tran.localPosition.x, y, tran.localPosition.z);

    public static Vector3 SetLocPositionZ(this Transform tran, float z) => tran.localPosition = new Vector3(tran.localPosition.x, tran.localPosition.y, z);

    /// <summary>
    /// 获取或添加组件，若存在将返回该组件，若不存在将为物体添加该组件并返回
    /// </summary>
    /// <typeparam name="T">组件类型</typeparam>
    public static T GetOrAddComponent<T>(this Component child) where T : Component 
    {
        // A component is added only when GetComponent finds none; if several exist, the first
        // found is returned.
        var varT = child.GetComponent<T>();
        if (varT == null) {
            varT = child.gameObject.AddComponent<T>();
        }
        return varT;
    }


    /// <summary>
    /// 添加监听场景被加载
    /// </summary>
    public static void AddListenerOnLoaded(this GameObject actobj, UnityEngine.Events.UnityAction<Scene,LoadSceneMode> myact)
    {
        // The handler joins the static SceneManager.sceneLoaded event and is invoked with the
        // scene and mode after every later load.
        SceneManager.sceneLoaded += myact;
    }


    /// <summary>
    /// 重载场景
    /// </summary>
    public static void ReLoadScene(this GameObject obj)
    {
        // Loads the active scene's build index in single mode, which unloads the current scenes.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// 加载场景
    /// </summary>
    public static void LoadScene(this GameObject obj, int buildindex)
    {
        SceneManager.LoadScene(buildindex);
    }

    /// <summary>
    /// Runs only through StartCoroutine. WaitForSeconds counts scaled time, so with Time.timeScale
    /// at 0 the load never happens.
    /// </summary>
    public static System.Collections.IEnumerator LoadSceneLater(this GameObject obj, int buildindex, float timer)
    {
        yield return new WaitForSeconds(timer);
        SceneManager.LoadScene(buildindex);
    }

    /// <summary>
    /// 获取当前场景的ID
    /// </summary>
    public static int GetLoadSceneId(this GameObject obj)
    {
        return SceneManager.GetActiveScene().buildIndex;
    }

    /// <summary>
    /// 获取场景总数
    /// </summary>
    public static int GetSceneCount(this GameObject obj)
    {
        // Counts scenes listed in build settings, not the scenes currently loaded.
        return SceneManager.sceneCountInBuildSettings;
    }


    /// <summary>
    /// 加载资源文件并在指定向量处实例化
    /// </summary>
    /// <param name="pos">位置</param>
    /// <param name="respath">资源文件位置</param>
    /// <returns>返回资源实例</returns>
    public static GameObject LoadRes(this Vector3 pos, string respath)
    {
        // Resources.Load gives null for a path that does not exist, and Instantiate then throws.
        return GameObject.Instantiate(Resources.Load<GameObject>(respath), pos, Quaternion.identity);
    }

    /// <summary>
    /// 检查系统语言
    /// </summary>
    public static int CheckLanguageId<T>(this T obj)
    {
        int langID = 0;
        // Every Chinese variant gets a negative code, which the return folds to 1. English and all
        // other languages stay 0. For example, ChineseTraditional gives -3 and returns 1.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.ChineseTraditional:
                langID = -3;
                break;
            case SystemLanguage.Chinese:
                langID = -2;
                break;
            case SystemLanguage.ChineseSimplified:
                langID = -1;
                break;
            case SystemLanguage.English:
                langID = 0;
                break;
        }

        return langID < 0 ? 1 : langID;
    }


    /// <summary>
    /// 设置系统
    /// </summary>
    public static void SysDefaultSet(this GameObject obj, int rate, int type)
    {
        if (rate != 0)
        {
            // A rate of 0 leaves the frame rate as it is. A negative rate gives -1, the platform
            // default, and anything above 60 is capped at 60. For example, 120 becomes 60 and 30
            // stays 30.
            Application.targetFrameRate = rate < 0 ? -1 : rate > 60 ? 60 : rate;
        }
        // Type 0 follows the system sleep setting; any other value keeps the screen awake.
        Screen.sleepTimeout = type == 0 ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;
    }

    /// <summary>
    /// The receiver is the default. On first run 1.GetPref("X") stores and returns 1; after that it
    /// returns whatever was saved.
    /// </summary>
    public static int GetPref(this int t, string name)
    {
        if (!PlayerPrefs.HasKey(name))
        {
            PlayerPrefs.SetInt(name, t);
        }
        return PlayerPrefs.GetInt(name);
    }

    public static float GetPref(this float t, string name)
    {
        if (!PlayerPrefs.HasKey(name))
        {
            PlayerPrefs.SetFloat(name, t);
        }
        return PlayerPrefs.GetFloat(name);
    }

    /// <summary>
    /// Without check the value always overwrites. With check true the stored value works as a
    /// maximum: if 50 is stored, 40.SavePref(name, true) keeps 50 and returns 50.
    /// </summary>
    public static int SavePref(this int i, string name, bool check = false)
    {
        if (!PlayerPrefs.HasKey(name))
        {
            PlayerPrefs.SetInt(name, i);
        }
        else if( check == false || i > PlayerPrefs.GetInt(name))
        {
            PlayerPrefs.SetInt(name, i);
        }
        return PlayerPrefs.GetInt(name);
    }

    /// <summary>
    /// Same rule as the int version, applied to float keys.
    /// </summary>
    public static float SavePref(this float i, string name, bool check = false)
    {
        if (!PlayerPrefs.HasKey(name))
        {
            PlayerPrefs.SetFloat(name, i);
        }
        else if (check == false || i > PlayerPrefs.GetFloat(name))
        {
            PlayerPrefs.SetFloat(name, i);
        }
        return PlayerPrefs.GetFloat(name);
    }

    /// <summary>
    /// 根据一个向量计算它右侧的的点是否线段首尾两点组成的直线的左侧(3D)
    /// PS: 如果y轴对不齐,应将一个向量降维至与另一个向量同一平面
    /// </summary>
    /// <param name="vector3">首尾段组成的矢量</param>
    /// <param name="originPoint">线段起始点</param>
    /// <param name="point">线段终止点</param>
    public static bool PointOnLeftSide3D(this Vector3 vector3, Vector3 originPoint, Vector3 point)
    {
        //原点二维坐标
        Vector2 origion = originPoint.IgnoreYAxis();
        //点坐标转化为矢量后单位化
        Vector2 pointDir = (point.IgnoreYAxis() - origion).normalized;

        //直线的单位法向量
        Vector2 curVec = vector3.IgnoreYAxis();
        // The normal points to the right of the direction, whatever the start point.
        Vector2 normalVec = new Vector2(curVec.y, -curVec.x).normalized;//注意顺序,顺逆时针影响正负

        //两个向量越靠近,点积越大,超过90°约等于0,超过90°小于0
        float result = Vector2.Dot(normalVec, pointDir);
        // A negative dot product means the point is opposite the right-hand normal, so it lies
        // left of the direction. For direction (0,0,1) the normal is (1,0), and a point at x = -1
        // gives -1, so the result is true. A point on the line or at the origin gives 0 and counts
        // as not left.
        return result < 0;
    }

    /// <summary>
    /// 根据一个向量计算它右侧的的点是否线段首尾两点组成的直线的左侧(2D)
    /// </summary>
    /// <param name="vector2">首尾段组成的矢量</param>
    /// <param name="originPoint">线段起始点</param>
    /// <param name="point">线段终止点</param>
    public static bool PointOnLeftSide2D(this Vector2 vector2, Vector2 originPoint, Vector2 point)
    {
        Vector2 pointDir = (point - originPoint).normalized;

        Vector2 normalVec = new Vector2(vector2.y, -vector2.x).normalized;

        float result = Vector2.Dot(normalVec, pointDir);
        // For direction (1,0) the normal is (0,-1). A point at (0,1) from the origin gives a dot
        // of -1, which is true: it lies left of +x.
        return result < 0;
    }

    /// <summary>
    /// 求3D点到直线的距离
    /// </summary>
    /// <param name="point">点的坐标</param>
    /// <param name="startPoint">线段起始点坐标</param>
    /// <param name="endPoint">线段终止点坐标</param>
    public static float DisOfPoint2Vector(this Vector3 point, Vector3 startPoint, Vector3 endPoint)
    {
        Vector2 origin = startPoint.IgnoreYAxis();
        Vector2 endPos = endPoint.IgnoreYAxis();
        // The line through both points is written as Ax + By + C = 0, and the distance is |Ax + By
        // + C| / sqrt(A² + B²). For start (0,0) and end (2,0), A is 0, B is -2 and C is 0, so a
        // point with z = 3 is |-6| / 2 = 3 away. Equal end points give 0/0, which is NaN.
        float A = endPos.y - origin.y;
        float B = origin.x - endPos.x;
        float C = endPos.x * origin.y - origin.x * endPos.y;

        float lineLength = Mathf.Sqrt(A * A + B * B);

        Vector2 pos = point.IgnoreYAxis();
        return Mathf.Abs((A * pos.x + B * pos.y + C) / lineLength);
    }

    /// <summary>
    /// 求2D点到直线的距离
    /// </summary>
    /// <param name="point">点的坐标</param>
    /// <param name="startPoint">线段起始点坐标</param>
    /// <param name="endPoint">线段终止点坐标</param>
    public static float DisOfPoint2Vector(this Vector2 point, Vector2 startPoint, Vector2 endPoint)
    {
        // The same line formula applied directly to x and y, with no axis dropped.
        float A = endPoint.y - startPoint.y;
        float B = startPoint.x - endPoint.x;
        float C = endPoint.x * startPoint.y - startPoint.x * endPoint.y;

        float lineLength = Mathf.Sqrt(A * A + B * B);
        return Mathf.Abs((A * point.x + B * point.y + C) / lineLength);
    }



    public static float GetArcY(this Vector3 zeropos, Vector3 targetpos, float angle = -5f, float dis = 2.5f)
    {
        // The result is a parabola in the x offset alone: (dx)² / angle + dis. With the defaults,
        // dx = 0 gives 2.5 and dx = 5 gives 25 / -5 + 2.5 = -2.5. An angle of 0 divides by zero.
        return Mathf.Pow(targetpos.x - zeropos.x, 2f) / angle + dis;
    }



    /// <summary>
    /// 获取一个物体朝向另一物体时的角度以及朝向(3D)
    /// </summary>
    /// <param name="origionPos">原物体坐标</param>
    /// <param name="targetPos">目标物体坐标</param>
    /// <param name="dir">原物体当前朝向</param>
    public static float AngleFront(this Vector3 origionPos, Vector3 targetPos, ref Vector3 dir)
    {
        // The old facing is kept to measure from, then the caller's dir is overwritten with the
        // new facing. Vector3.Angle is unsigned, so the sign comes from the new direction's y: a y
        // of 0 or below gives a zero or negative angle.
        Vector3 oldDir = dir;
        dir = targetPos - origionPos;
        return dir.y > 0 ? Vector3.Angle(oldDir, dir) : -Vector3.Angle(oldDir, dir);
    }

    /// <summary>
    /// 获取一个物体朝向鼠标点击物体时的角度以及朝向(2D)
    /// </summary>
    /// <param name="origionPos">原物体坐标</param>
    /// <param name="targetPos">目标物体坐标</param>
    /// <param name="dir">原物体当前朝向</param>
    /// <param name="cam">当前相机</param>
    public static float AngleFromObjToMouse(this Vector3 origionPos, Vector3 targetPos, ref Vector2 dir, Camera cam)
    {
        // ScreenToWorldPoint reads targetPos as pixels, with z as depth from the camera. Assigning
        // the result to a Vector2 drops z. Mirroring x to be non-negative keeps the signed angle
        // from +x within -90 to 90.
        dir = cam.ScreenToWorldPoint(targetPos) - origionPos;
        dir.x = dir.x < 0 ? -dir.x : dir.x;
        return dir.y > 0 ? Vector3.Angle(Vector3.right, dir) : -Vector3.Angle(Vector3.right, dir);
    }
    /// <summary>
    /// 判断是否为偶数
    /// </summary>
    public static bool isEven(this int a)
    {
        // In C# a negative odd number leaves a remainder of -1, not 1, so negatives are still
        // classed correctly.
        if (a % 2 == 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 从枚举T中随机返回一个结果
    /// </summary>
    public static T RandomEnum<T>(this T t) where T : struct
    {
        Type type = typeof(T);
        if (!type.IsEnum)
        {
            throw new InvalidOperationException();
        }
        Array vars = Enum.GetValues(type);
        // Random.Range with ints excludes the maximum, hence the +1. A struct that is not an enum
        // throws InvalidOperationException above.
        int randomIndex = UnityEngine.Random.Range(vars.GetLowerBound(0), vars.GetUpperBound(0) + 1);
        return (T)vars.GetValue(randomIndex);
    }
    /// <summary>
    /// MyAction 扩展 无参数
    /// </summary>
    public static void DoAction(this MyAction action)
    {
        // Calling an extension method on a null delegate is legal, so this check lets callers fire
        // an action that has no handler.
        if (action != null)
        {
            action();
        }
    }
    /// <summary>
    /// MyAction 扩展 有参数
    /// </summary>
    public static void DoAction<T>(this MyAction<T> action, T t)
    {
        if (action != null)
        {
            action(t);
        }
    }
    /// <summary>
    /// 判断某个物体是否实现了某一接口，存在返回true，否则为false
    /// </summary>
    /// <typeparam name="T">被检查是否实现某一接口的物体类型</typeparam>
    /// <param name="interfacename">需要被实现的接口</param>
    public static bool IsRealizedInterface<T>(this T myobj, string interfacename)
    {
        // GetInterface matches by name against the runtime type's interfaces, including inherited
        // ones, not against T. A null myobj throws NullReferenceException.
        if (myobj.GetType().GetInterface(interfacename) != null)
        {
            return true;
        }
        return false;
    }
    /// <summary> 
    /// 创造晃动效果 
    /// </summary> 
    /// <param name="tran">晃动物体</param> 
    /// <param name="shakeTime">晃动时长.certain value more zero</param> 
    /// <param name="shakeDelta">震动量</param> 
    /// <param name="fps">触发震动的频率 60/0.8s</param> 
    public static System.Collections.IEnumerator StartShake(this Transform tran, float shakeTime, float shakeDelta, float fps = 60f, float frameTime = 0f)
    {
        Vector3 origin = tran.position;
        while (shakeTime > 0)
        {
            yield return 0;
            shakeTime -= Time.deltaTime;
            frameTime += Time.deltaTime;
            // Jitter happens at most once per 1/fps seconds, each offset taken from the start
            // position, which is restored at the end.
            if (frameTime > (1.0 / fps))
            {
                frameTime = 0;
                // Each offset lies within ±shakeDelta/2 on x and y, and z keeps its start value; a
                // shakeDelta of 0.4 moves up to 0.2 either way. Because positions are absolute
                // from origin, other movement of tran during the shake is overwritten.
                tran.position = origin + new Vector3(shakeDelta * (UnityEngine.Random.value - 0.5f), shakeDelta * (UnityEngine.Random.value - 0.5f), 0);
            }
        }
        tran.position = origin;
    }


    /// <summary>
    /// 获取位于道路上方(没有会返回原值)的点
    /// </summary>
    /// <param name="point">点</param>
    /// <param name="offsetheight">偏移距离</param>
    /// <param name="layername">道路层名称</param>
    public static Vector2 SetYAwayRoad(this Vector2 point, float offsetheight = 0f, float upY = 500, float downY = 800, string layername = "Road")
    {
        Vector2 origin = point;
        origin.y = upY;
        // A 0.1-radius circle starts at height upY above the point and travels downY units down,
        // so it covers y from 500 to -300 by default. On a hit the point moves to the first layer
        // surface plus offsetheight; with no hit the point is returned unchanged.
        RaycastHit2D hit = Physics2D.CircleCast(origin, 0.1f, Vector3.down, downY, LayerMask.GetMask(new string[] { layername }));
        if (hit)
        {
            point = hit.point + new Vector2(0, offsetheight);
        }
        return point;
    }

    /// <summary>
    /// 返回一个对象距离地面的高度(不可返回负值)
    /// </summary>
    /// <param name="r">检测半圆弧圆心上移量,请大于物体半径</param>
    /// <param name="layername">地面层级名称</param>
    public static float GetYAwayRoad(this Transform tran, float r, params string[] layername)
    {
        // A circle of radius r is cast 1000 units downward, starting r above the pivot, on the
        // given layers.
        RaycastHit2D hit = Physics2D.CircleCast(tran.position + Vector3.up * r, r, Vector2.down, 1000f, LayerMask.GetMask(layername));
        if (hit)
        {
            // With the pivot at y 1, ground at 1.2 returns 0, ground at 1.5 returns 0.5, and
            // ground at 0.4 returns 0.6. The result is never negative.
            if (hit.point.y > tran.position.y)
            {
                //地表高于自身中心并矮于有效检测
                if (hit.point.y - tran.position.y < 0.3f)
                {
                    return 0f;
                }
                else
                {
                    return (hit.point.y - tran.position.y);
                }
            }
            else
            {
                //地表位于中心下方
                return (tran.position.y - hit.point.y);
            }
        }
        // When nothing is hit within range, 9999 is returned.
        return 9999f;
    }

    public enum SortMode { Increase, Decrease }
    /// <summary>
    /// 使一个物体在指定顺序层内的其子Renderer按顺序层顺序渲染
    /// <para>ps. 需要所有的子Renderer共用一个layer</para>
    /// </summary>
    /// <param name="obj">被操作的目标物体</param>
    /// <param name="maxNum">最低顺序层数</param>
    /// <param name="sortLayerName">目标层名</param>
    public static void SortLayer(this GameObject obj, int maxNum = 0, string sortLayerName = "Default", SortMode mode = SortMode.Decrease)
    {
        // GetComponentsInChildren includes obj's own Renderer and, by default, only active
        // children.
        var renderer = obj.GetComponentsInChildren<Renderer>();
        if (renderer.Length == 0) return;
        SortRenderList(renderer, mode);
        for (int i = 0; i < renderer.Length; i++)
        {
            renderer[i].sortingLayerName = sortLayerName;
            // After a Decrease sort the highest current order gets maxNum, the next maxNum - 1,
            // and so on. For example, orders 3, 7, 5 with maxNum 0 become 7→0, 5→-1, 3→-2.
            renderer[i].sortingOrder = maxNum - i;
        }
    }

    /// <summary>
    /// 排序数组 冒泡排序
    /// </summary>
    /// <param name="arr">随机数组</param>
    /// <param name="mode">从大到小</param>
    public static void SortRenderList(this Renderer[] arr, SortMode mode = SortMode.Decrease)
    {
        int i = 0, j = 0;
        Renderer exchangeI = null;
        // Insertion-style pass that moves each element down past the earlier ones it beats; it
        // costs O(n^2).
        for (i = 0; i < arr.Length; i++)
        {
            for (j = i - 1; j >= 0; j--)
            {
                switch (mode)
                {
                    //从大到小冒泡排序
                    case SortMode.Decrease:
                        // Swaps happen only on a strict comparison between neighbours, so
                        // renderers with equal orders keep their original relative order.
                        if (arr[j + 1].sortingOrder > arr[j].sortingOrder)
                        {
                            exchangeI = arr[j + 1];
                            arr[j + 1] = arr[j];
                            arr[j] = exchangeI;
                        }
                        break;
                    //从小到大冒泡排序
                    case SortMode.Increase:
                        if (arr[j + 1].sortingOrder < arr[j].sortingOrder)
                        {
                            exchangeI = arr[j + 1];
                            arr[j + 1] = arr[j];
                            arr[j] = exchangeI;
                        }
                        break;
                }
            }
        }
    }


}
