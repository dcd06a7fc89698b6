/*
 * Recycles GameObjects grouped by prefab name. Awake builds an idle list and an active list for
 * each entry in ObjectPrefabs. It prefills each idle list with AmountToBuffer[i] copies, or
 * DefaultBufferAmount copies when that array is shorter. GetObjectForType hands out an idle copy
 * first, can optionally take over the oldest active copy, and otherwise can instantiate a new one.
 * PoolObject deactivates an object and files it back as idle. Matching goes by name, so every
 * clone is renamed to its prefab's name.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    public static ObjectPool Instance { get; private set; }

    public GameObject[] ObjectPrefabs;
    /// <summary>
    /// Both lists are indexed in parallel with ObjectPrefabs.
    /// </summary>
    public List<GameObject>[] PooledObjects;
    public List<GameObject>[] ActivePooledObjects;

    public int DefaultBufferAmount = 3;
    public int[] AmountToBuffer;

    protected GameObject _containerObject;

    public void Awake()
    {
        Instance = this;
        InitPool();
    }

    private void InitPool()
    {
        // Idle objects are parented under this container.
        _containerObject = new GameObject("ObjectsPool");

        PooledObjects = new List<GameObject>[ObjectPrefabs.Length];
        ActivePooledObjects = new List<GameObject>[ObjectPrefabs.Length];

        int i = 0;

        foreach (GameObject objectPrefab in ObjectPrefabs)
        {
            PooledObjects[i] = new List<GameObject>();
            ActivePooledObjects[i] = new List<GameObject>();

            int bufferAmount;

            if (i < AmountToBuffer.Length)
            {
                bufferAmount = AmountToBuffer[i];
            }
            else
            {
                bufferAmount = DefaultBufferAmount;
            }

            for (int n = 0; n < bufferAmount; n++)
            {
                GameObject newObj = Instantiate(objectPrefab);
                newObj.name = objectPrefab.name;
                // A fresh copy is not in the active list yet, so PoolObject only adds it to the
                // idle list.
                PoolObject(newObj);
            }

            i++;
        }
    }

    public void PoolObject(GameObject obj)
    {
        for (int i = 0; i < ObjectPrefabs.Length; i++)
        {
            // The first prefab with the same name wins. An object whose name matches no prefab is
            // left untouched and stays where it is.
            if (ObjectPrefabs[i].name == obj.name)
            {
                obj.SetActive(false);
                obj.transform.parent = _containerObject.transform;
                PooledObjects[i].Add(obj);

                // Remove obj from the list of active objects
                for (int j = 0; j < ActivePooledObjects[i].Count; j++)
                {
                    // Compared by instance ID, and only the first match is removed.
                    if (ActivePooledObjects[i][j].GetInstanceID() == obj.GetInstanceID())
                    {
                        ActivePooledObjects[i].RemoveAt(j);
                        break;
                    }
                }

                return;
            }
        }
    }

    public GameObject GetObjectForType(string objectType, bool onlyPooled = false, bool reuseObjects = false)
    {
        for (int i = 0; i < ObjectPrefabs.Length; i++)
        {
            GameObject prefab = ObjectPrefabs[i];

            if (prefab.name == objectType)
            {
                if (PooledObjects[i].Count > 0)
                {
                    // The idle list hands out its front entry and returns to the back via
                    // PoolObject, so copies rotate in order.
                    GameObject pooledObject = PooledObjects[i][0];

                    PooledObjects[i].RemoveAt(0);

                    pooledObject.transform.parent = null;
                    pooledObject.SetActive(true);
                    
                    ActivePooledObjects[i].Add(pooledObject);

                    return pooledObject;
                }

                // When idle copies run out, the oldest active copy is taken and moved to the end.
                // For example, [A, B, C] returns A and leaves [B, C, A]. It is toggled off and on
                // so its OnDisable and OnEnable run again.
                if (reuseObjects && ActivePooledObjects[i].Count > 0)
                {
                    GameObject reusedObject = ActivePooledObjects[i][0];

                    ActivePooledObjects[i].RemoveAt(0);
                    ActivePooledObjects[i].Add(reusedObject);

                    reusedObject.SetActive(false);
                    reusedObject.transform.parent = null;
                    reusedObject.SetActive(true);

                    return reusedObject;
                }

                // With onlyPooled set and nothing to reuse, the method returns null instead of
                // instantiating.
                if (!onlyPooled)
                {
                    GameObject obj = Instantiate(ObjectPrefabs[i]);
                    obj.name = ObjectPrefabs[i].name;

                    ActivePooledObjects[i].Add(obj);

                    return obj;
                }

                break;
            }
        }

        // Also returned when no prefab has the requested name.
        return null;
    }
}
