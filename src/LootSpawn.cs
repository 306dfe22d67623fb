/*
 * Spawns loot from a coroutine that walks the spawn points in turn. Each pass picks a random Loot
 * entry and spawns it at the current point only if: the entry is under its own cap and past its
 * delay; its type is under its cap in Types; the point is empty; and no player is within 100
 * units. A second coroutine refreshes Players every seven seconds. Only the owning copy, or any
 * copy offline, spawns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prototype.NetworkLobby;

[System.Serializable]
public class Loot
{
	[Header("Для удобства")]
    public string Name;
    public GameObject SpawnObject;
    [Header("Врутренний таймер не менять")]
    public float NextSpawn;
    public float SpawnDelay;
    public List<GameObject> SpawndedLoot;
    /// <summary>
    /// Cap on live objects of this entry; Type also indexes Types for a cap shared by all entries
    /// of that type.
    /// </summary>
    public int MaxSpawned;
    public int Type;
}

[System.Serializable]
public class SpawnPoint
{
    public Transform spawnPoint;
    public GameObject SpawnedObject;
    public float Timer;
    public int maxNear;
}

[System.Serializable]
public class MaxType
{
    public string Name;
    public int Type;
    public int MaxCount;
}

public class LootSpawn : MonoBehaviour
{
    public Loot[] Loots;
    static bool NoHaveNear;
    static string HaveInfo;
    public SpawnPoint[] SpawnPoints;
    public MaxType[] Types;
    public GameObject[] Players;
    public WaitForSeconds reTime = new WaitForSeconds(0.05f);
    float last;
    bool ome;
    NetworkView View;
    int spawn;
    bool enable = true;
    void Start()
    {
        View = GetComponent<NetworkView>();
        if (!View.isMine && Virtual.InNetwork())
        {
            // Non-owner copies still start both coroutines, but AutoUpdate ends at once.
            enable = false;
        }

        StartCoroutine("AutoUpdate");
        StartCoroutine("NoUpdate");
    }

    IEnumerator NoUpdate()
    {
        while (true)
        {
            Players = GameObject.FindGameObjectsWithTag("Player");
            yield return new WaitForSeconds(7f);
        }
    }


    IEnumerator AutoUpdate()
    {
        if (enable)
        {
            while (true)
            {
                int its = Random.Range(0, Loots.Length);

                Loot curLoot = Loots[its];

                // A point counts as empty again once its spawned object has been destroyed.
                if (curLoot.MaxSpawned > Count(curLoot.SpawndedLoot) && curLoot.NextSpawn < Time.timeSinceLevelLoad && CountType(curLoot.Type) < Types[curLoot.Type].MaxCount && !SpawnPoints[spawn].SpawnedObject && !FindNearPlayer(SpawnPoints[spawn].spawnPoint))
                {
                    GameObject Spawn = null;
                    if (!Virtual.InNetwork())
                    {
                        Spawn = Object.Instantiate(curLoot.SpawnObject, SpawnPoints[spawn].spawnPoint.position, SpawnPoints[spawn].spawnPoint.rotation) as GameObject;
                    }
                    else
                    {
                        Spawn = Network.Instantiate(curLoot.SpawnObject, SpawnPoints[spawn].spawnPoint.position, SpawnPoints[spawn].spawnPoint.rotation, 5) as GameObject;
                    }
                    curLoot.SpawndedLoot.Add(Spawn);
                    SpawnPoints[spawn].SpawnedObject = Spawn;
                    curLoot.NextSpawn = Time.timeSinceLevelLoad + curLoot.SpawnDelay;
                    // The wait is 0 until the first spawn, then one fixed step.
                    last = Time.fixedDeltaTime;
                }
                // The point advances each pass whether or not anything spawned.
                spawn++;
                if (spawn == SpawnPoints.Length)
                {

                    spawn = 0;
                }

                yield return new WaitForSeconds(last);
            }
        }
    }

    /// <summary>
    /// Counts entries that still exist; destroyed objects compare as false in Unity, so they drop
    /// out of the count.
    /// </summary>
    int Count(List<GameObject> Spawned)
    {
        int count = 0;
        List<GameObject> go = new List<GameObject>(0);
        foreach(GameObject Spawn in Spawned)
        {
            if(Spawn)
            {
                count++;
                go.Add(Spawn);
            }
        }
        if(count < Spawned.Count)
        {
            Spawned = go;
        }
        return count;
    }

    /// <summary>
    /// 10000 is a squared distance, so the radius is 100 units.
    /// </summary>
    bool FindNearPlayer(Transform spawnPoint)
    {
        bool find = false;

        foreach(GameObject go in Players)
        {
            // A player who left since the last rescan is skipped.
            if (go && (spawnPoint.position - go.transform.position).sqrMagnitude < (10000f))
            {
                find = true;
                break;
			}
        }

        return find;
    }

    /// <summary>
    /// Sums live objects over every Loot entry of one type.
    /// </summary>
    int CountType(int Type)
    {
        int count = 0;

        foreach(Loot loot in Loots)
        {
            if(loot.Type == Type)
            {
                count += Count(loot.SpawndedLoot);
            }
        }

        return count;
    }
}
