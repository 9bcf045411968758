using UnityEngine;

/// <summary>
/// What PoolManager asks of a child: where to load it from, where to put it, the object it built,
/// and what to do when it is first built and when it is reused.
/// </summary>
public interface IPoolChild
{
    string resPath { get; set; }
    Vector3 cPos { get; set; }
    GameObject obj { get; set; }
    void OnCreate();
    void OnReset();
}
