/*
 * Generic ring pool of IPoolChild wrappers. Instances are created through new T(), given the
 * resource path and a position, built by OnCreate and parented under one "Pool Manager" object.
 * New hands out instances in order. Once availableNumMax have been issued, it wraps back to the
 * first one and calls OnReset to reuse it.
 */
using UnityEngine;
using System.Collections.Generic;


public class PoolManager<T> where T : IPoolChild,new() { 
    private GameObject poolObj;

    private List<T> m_objectList;
    /// <summary>
    /// Parking position (-300, 50, 0), used for preloaded instances and for creations without a
    /// position.
    /// </summary>
    private Vector3 pos = Vector3.left * 300 + Vector3.up * 50;

    private string resPath;

    /// <summary>
    /// Index of the next instance to hand out; ResetAll rewinds it to 0.
    /// </summary>
    private int m_nextAvailableIndex;

    private int availableNumMax;

    public PoolManager(string resPath,int availableNumMax,bool needDefault = false)
    {
        this.resPath = resPath;
        this.availableNumMax = availableNumMax;

        poolObj = new GameObject("Pool Manager");
        m_objectList = new List<T>();

        // Preloading fills the list to availableNumMax, so New never needs to create more
        // instances afterwards.
        if (needDefault)
        {
            for (int i = 0; i < availableNumMax; i++)
            {
                var child = new T();
                child.resPath = resPath;
                child.cPos = pos;
                child.OnCreate();
                child.obj.transform.parent = poolObj.transform;
                m_objectList.Add(child);
                child.obj.SetActive(false);
            }
        }
    }

    public T New()
    {
        // With a max of 100, the 101st call rewinds the index and returns the first instance
        // again.
        if (m_nextAvailableIndex > 0 && m_nextAvailableIndex == availableNumMax)
        {
            ResetAll();
        }
        if (m_nextAvailableIndex < m_objectList.Count)
        {
            var child = m_objectList[m_nextAvailableIndex];
            m_nextAvailableIndex++;
            // This overload does not update cPos, so a reused instance keeps its previous position
            // value.
            child.OnReset();
            return child;
        }
        else
        {
            var child = new T();
            child.resPath = resPath;
            child.cPos = pos;
            child.OnCreate();
            child.obj.transform.parent = poolObj.transform;
            m_objectList.Add(child);
            m_nextAvailableIndex++;
            return child;
        }
    }
    public T New(Vector3 pos)
    {
        if (m_nextAvailableIndex > 0 && m_nextAvailableIndex == availableNumMax)
        {
            ResetAll();
        }
        if (m_nextAvailableIndex < m_objectList.Count)
        {
            var child = m_objectList[m_nextAvailableIndex];
            m_nextAvailableIndex++;
            child.cPos = pos;
            child.OnReset();
            return child;
        }
        else
        {
            var child = new T();
            child.resPath = resPath;
            child.cPos = pos;
            child.OnCreate();
            child.obj.transform.parent = poolObj.transform;
            m_objectList.Add(child);
            m_nextAvailableIndex++;
            return child;
        }
    }
    public void ResetAll()
    {
        m_nextAvailableIndex = 0;
    }
}
