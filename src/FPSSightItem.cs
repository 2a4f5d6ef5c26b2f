/*
 * Returns the world position of an assigned point object, or Vector3.zero when none is set or
 * after Dispose clears it.
 */
using System;
using UnityEngine;

public class FPSSightItem : MonoBehaviour, IDisposable
{
    [SerializeField]
    private GameObject m_Point;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public Vector3 GetSightPosition()
    {
        Vector3 _result = Vector3.zero;
        if (m_Point != null)
        {
            _result = m_Point.transform.position;
        }
        return _result;
    }

    public void Dispose()
    {
        m_Point = null;
    }
}
