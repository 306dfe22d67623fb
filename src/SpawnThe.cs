/*
 * A short-lived network placeholder that turns a prefab name into a real object. On the server,
 * Spawn or Spawn2 looks the name up in ObjectsBase. A match is either network-instantiated, or,
 * when its NoBuffered flag is set, sent by index as an RPC so each peer instantiates its own copy.
 * Spawn2 also parents that copy under a given NetworkView. The placeholder then removes itself,
 * and non-server peers destroy their copy locally.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random;

public class SpawnThe : MonoBehaviour
{
    bool Start;
    public GameObject[] ObjectsBase;
    public bool[] NoBuffered;

    void Update()
    {
        // Start is never set here, so Death is scheduled on every frame; the first call fires
        // about five seconds after the first Update.
        if (!Start)
        {
            Invoke("Death", 5);
        }
    }
    void Death()
    {
        Destroy(this.gameObject);
    }


    [RPC]
    void Spawn(string Name)
    {

        if (Network.isServer)
        {

            GameObject myGo = null;
            int i = 0;
            // The search stops at the first prefab whose name matches, so duplicate names resolve
            // to the earlier entry; i is used only when a match exists.
            for (int o = 0; o < ObjectsBase.Length; o++)
            {
                GameObject go = ObjectsBase[o];
                i = o;
                if (go.name == Name)
                {
                    myGo = go;
                    break;
                }
            }
            if (myGo != null)
            {
                // NoBuffered is indexed like ObjectsBase, so it needs at least as many entries as
                // the matched index.
                if (!NoBuffered[i])
                {
                    Network.Instantiate(myGo, transform.position, transform.rotation, 4);
                }
                else
                {
                    GetComponent<NetworkView>().RPC("SpawnOnAll", RPCMode.All, i);
                }

            }
            else
            {
                Debug.LogError("Не был найден в списке " + Name);
            }
            // The placeholder is removed across the network whether or not the name was found.
            Network.Destroy(gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    [RPC]
    void Spawn2(string Name, NetworkViewID parent)
    {

        if (Network.isServer)
        {

            GameObject myGo = null;
            int i = 0;
            for (int o = 0; o < ObjectsBase.Length; o++)
            {
                GameObject go = ObjectsBase[o];
                i = o;
                if (go.name == Name)
                {
                    myGo = go;
                    break;
                }
            }
            if (myGo != null)
            {
                if (!NoBuffered[i])
                {
                    Network.Instantiate(myGo, transform.position, transform.rotation, 4);
                }
                else
                {
                    GetComponent<NetworkView>().RPC("SpawnOnAll2", RPCMode.All, i, parent);
                }
                Network.Destroy(gameObject);


            }
            else
            {
                Debug.Log("Не был найден в списке " + Name);
                Network.Destroy(gameObject);
            }
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    [RPC]
    void SpawnOnAll(int id)
    {
        // Indexes outside ObjectsBase are ignored.
        if (id < 0 || id >= ObjectsBase.Length)
        {
            return;
        }
        Instantiate(ObjectsBase[id], transform.position, transform.rotation);

    }
    [RPC]
    void SpawnOnAll2(int id, NetworkViewID parent)
    {
        if (id < 0 || id >= ObjectsBase.Length)
        {
            return;
        }

        GameObject RE = (GameObject)Instantiate(ObjectsBase[id], transform.position, transform.rotation);
        // The parent is looked up by view id on each receiving peer.
        RE.transform.parent = NetworkView.Find(parent).transform;
    }
}
