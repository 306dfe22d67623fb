/*
 * Every two seconds, collects the positions of objects tagged Item and Home, then measures the
 * squared distance from the player to each item on a thread-pool thread. Positions are copied on
 * the main thread first because the worker only does vector math. The worker's static callback
 * stores the result in SItemsDist and sets the volatile End flag. The coroutine checks End once
 * per frame, clears it, and copies the result into ItemsDist, whose order matches Items.
 */
using System;
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using System.Threading;
using Random = UnityEngine.Random;
public class ItemPoser : MonoBehaviour {
	public List<Vector3> Items;
	public List<Vector3> Home;
    public float[] ItemsDist;
    public static float[] SItemsDist;
    static volatile bool End;
    GameObject[] items;
	GameObject[] home;
	Transform Player;
	public ItemPoser()
	{
	
	}
	// Use this for initialization
	void Start () 
	{
		StartCoroutine("AutoUpdate");
	}
	IEnumerator AutoUpdate()
	{
        while (true)
        {
            if (!Player)
            {
                // In a network game the player spawns after this Start.
                while (!Virtual.Player)
                {
                    // Re-polls every two seconds until a player exists.
                    yield return wait;
                }
                Player = Virtual.Player.transform;
            }
            items = GameObject.FindGameObjectsWithTag("Item");
            home = GameObject.FindGameObjectsWithTag("Home");
            Items.Clear();
            Home.Clear();
            foreach (GameObject it in items)
            {
                Items.Add(it.transform.position);
            }
            foreach (GameObject it in home)
            {
                Home.Add(it.transform.position);
            }
            ItemDistanceCount IDC = new ItemDistanceCount(Player.position, Items.ToArray(), Counted);
            ThreadPool.QueueUserWorkItem((s) => IDC.Start());
            // End is static and shared by every ItemPoser, so it must be reset before the next
            // round starts.
            while (!End)
            {
                yield return new WaitForEndOfFrame();
            }
            End = false;
            ItemsDist = SItemsDist;
            yield return wait;
        }
	}
    WaitForSeconds wait = new WaitForSeconds(2f);
    static void Counted(float[] IDist)
    {
        SItemsDist = IDist;
        End = true;
    }
}

/// <summary>
/// Computes the squared distance from one fixed point to each given position and hands the array to
/// the callback on the thread that calls Start.
/// </summary>
public class ItemDistanceCount
{
    Vector3 Player;
    Vector3[] Item;
    DistCounted Callme;
    public ItemDistanceCount(Vector3 Player, Vector3[] Item,DistCounted Callme)
    {
        this.Player = Player;
        this.Item = Item;
        this.Callme = Callme;
    }
    public void Start()
    {
        List<float> items = new List<float>(0);

        foreach (Vector3 it in Item)
        {
            // Squared distance, so an item 3 units away reads 9; an empty input yields an empty
            // array.
            items.Add((it - Player).sqrMagnitude);
        }
        Callme(items.ToArray());
    }
}
