using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps instances of prefabs under this object and hands them out again once they are returned
/// (PooledObject.ReturnToPool). Any prefab may be asked for; the inspector list is what GetRandomObject picks from.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    /// <summary>
    /// Prefabs that GetRandomObject chooses from.
    /// </summary>
    public GameObject[] prefabs;

    private Dictionary<GameObject, List<PooledObject>> instancesByPrefab = new Dictionary<GameObject, List<PooledObject>>();

    /// <summary>
    /// Returns a free instance of the prefab (making one if none is free), marked as in use.
    /// </summary>
    /// <param name="_prefab">Prefab wanted.</param>
    /// <param name="_activate">Whether the instance is handed out active.</param>
    public GameObject GetObjectOfType(GameObject _prefab, bool _activate)
    {
        if (_prefab == null)
        {
            Debug.LogWarning("ObjectPool " + name + ": no prefab given");
            return null;
        }

        PooledObject pooled = null;
        List<PooledObject> instances = GetInstances(_prefab);
        for (int i = 0; i < instances.Count; i++)
        {
            if (instances[i].IsFree())
            {
                pooled = instances[i];
                break;
            }
        }

        if (pooled == null)
        {
            pooled = CreateInstance(_prefab, _activate);
        }

        pooled.MarkInUse();
        if (pooled.gameObject.activeSelf != _activate)
        {
            pooled.gameObject.SetActive(_activate);
        }
        return pooled.gameObject;
    }

    /// <summary>
    /// Returns an active instance of a random prefab of the inspector list.
    /// </summary>
    public GameObject GetRandomObject()
    {
        if (prefabs == null || prefabs.Length == 0)
        {
            Debug.LogWarning("ObjectPool " + name + ": no prefabs to choose from");
            return null;
        }

        return GetObjectOfType(prefabs[Random.Range(0, prefabs.Length)], true);
    }

    /// <summary>
    /// Counts the instances of the prefab, free or in use.
    /// </summary>
    public int GetObjectCount(GameObject _prefab)
    {
        if (_prefab == null)
        {
            return 0;
        }

        return GetInstances(_prefab).Count;
    }

    /// <summary>
    /// Makes one more free instance of the prefab ahead of need.
    /// </summary>
    /// <param name="_prefab">Prefab to instantiate.</param>
    /// <param name="_activate">Whether the new instance is left active.</param>
    public void GenerateObjectOfType(GameObject _prefab, bool _activate)
    {
        if (_prefab == null)
        {
            return;
        }

        CreateInstance(_prefab, _activate);
    }

    private PooledObject CreateInstance(GameObject _prefab, bool _activate)
    {
        GameObject instance = Instantiate(_prefab);
        if (!_activate && instance.activeSelf)
        {
            instance.SetActive(false);
        }
        instance.transform.SetParent(transform, false);

        PooledObject pooled = instance.GetComponent<PooledObject>();
        if (pooled == null)
        {
            pooled = instance.AddComponent<PooledObject>();
        }
        pooled.SetPool(this);
        GetInstances(_prefab).Add(pooled);

        if (_activate && !instance.activeSelf)
        {
            instance.SetActive(true);
        }
        return pooled;
    }

    /// <summary>
    /// The live instances of a prefab (destroyed ones are dropped).
    /// </summary>
    private List<PooledObject> GetInstances(GameObject _prefab)
    {
        List<PooledObject> instances;
        if (!instancesByPrefab.TryGetValue(_prefab, out instances))
        {
            instances = new List<PooledObject>();
            instancesByPrefab.Add(_prefab, instances);
        }

        for (int i = instances.Count - 1; i >= 0; i--)
        {
            if (instances[i] == null)
            {
                instances.RemoveAt(i);
            }
        }
        return instances;
    }
}
