using UnityEngine;

/// <summary>
/// Sits on every instance an ObjectPool makes; knows its pool and whether it is free.
/// </summary>
public class PooledObject : MonoBehaviour
{
    private ObjectPool pool;
    private bool isFree = true;

    /// <summary>
    /// Deactivates the object, puts it back under its pool and marks it free.
    /// Returning an object that is already free does nothing.
    /// </summary>
    public void ReturnToPool()
    {
        if (isFree)
        {
            return;
        }

        isFree = true;
        gameObject.SetActive(false);
        if (pool != null)
        {
            transform.SetParent(pool.transform, false);
        }
    }

    /// <summary>
    /// Returns true when the object waits in its pool.
    /// </summary>
    internal bool IsFree()
    {
        return isFree;
    }

    /// <summary>
    /// Called by the pool when it hands the object out.
    /// </summary>
    internal void MarkInUse()
    {
        isFree = false;
    }

    /// <summary>
    /// Called by the pool that made the object; a new instance starts free.
    /// </summary>
    internal void SetPool(ObjectPool _pool)
    {
        pool = _pool;
        isFree = true;
    }
}
