/*
 * While a Player-tagged collider stays in the trigger, plays Attack and deals DMG each physics
 * step, by message offline or by RPC online.
 */
using UnityEngine;

public class Trap : MonoBehaviour
{
    public Animation animHere;
    public float DMG;
    public string Idle;
    public string Attack;
	void Update()
    {
        
    }

    void OnTriggerStay(Collider col)
    {
        // Trigger callbacks also reach disabled components, hence the enabled check.
        if (col.tag == "Player" && enabled)
        {
            animHere[Attack].layer = 1;
            animHere.Play(Attack);
            if (!Virtual.InNetwork())
            {
                col.SendMessage("ApplyDamage", DMG);
            }
            else
            {
                col.GetComponent<NetworkView>().RPC("ApplyDamage", RPCMode.All, DMG);
            }
        }
    }
}
