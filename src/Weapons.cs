/*
 * Switches the items held in two slots, OneWeapon and TwoWeapon, behind a lower-and-raise
 * animation. NewWeapon lowers, hides the objects the switch displaces according to each item's
 * HandType, shows the requested item, raises again and then sends it Activate. In a network
 * session it also broadcasts the slot names so remote copies show matching NetworkObjects through
 * SendNetWeapon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class Weapons : MonoBehaviour {
    public Animation UpDownAnim;
    public WeaponObject[] weapons;
    public string OneWeapon;
    public string TwoWeapon;
    public Image Crosshair;
    public Sprite WhiteAim;
    public Sprite RedAim;
    public Sprite GreenAim;

    public LayerMask Mask;
    private bool Casted;
    private RaycastHit hit;
    private Transform cameraCast;
    public Inventory3D inv;

    private NetworkView View;
    private bool ToWood;
    void Start () {
        cameraCast = Camera.main.transform;
        StartCoroutine("NewWeapon","Hands");
        View = GetComponent<NetworkView>();
        // Remote copies of a networked player disable this component, so only the owner switches
        // weapons and sends the RPC.
        if (!View.isMine && Virtual.InNetwork()) {
            this.enabled = false;
        }
    }
    void Update(){
        // Carrying wood forces a switch to the Wood item until TwoWeapon holds it; the switch
        // starts once, not on every frame of the lowering animation.
        bool needWood = inv.CountItem("Wood") > 0 && TwoWeapon != "Wood";
        if (needWood && !ToWood) {
            StartCoroutine("NewWeapon", "Wood");
        }
        ToWood = needWood;
    }
   

    IEnumerator NewWeapon(string name) {
        // Requests are ignored unless they match the wood count: with wood in the inventory only
        // "Wood" proceeds, without wood anything but "Wood" does.
        if ((inv.CountItem("Wood") == 0 && name!="Wood") || (inv.CountItem("Wood") > 0 && name == "Wood"))
        {
            UpDownAnim.Play("Down");
            yield return new WaitForSeconds(UpDownAnim.GetClip("Down").length);
            GameObject oldWeapon1 = null;
            GameObject oldWeapon2 = null;
            HandType Hand1 = HandType.None;
            HandType Hand2 = HandType.None;
            // Reads which objects and hand types the two slots hold now; an empty or unknown slot
            // keeps HandType.None.
            foreach (WeaponObject Weapon in weapons)
            {
                if (Weapon.Name == OneWeapon)
                {
                    oldWeapon1 = Weapon.AllHere;
                    Hand1 = Weapon.Hands;
                }
                else if (Weapon.Name == TwoWeapon)
                {
                    oldWeapon2 = Weapon.AllHere;
                    Hand2 = Weapon.Hands;
                }
            }
            GameObject sendHere = this.gameObject;
            int id = 0;
            // An unknown name leaves id at 0 and sendHere on this object, so the hand-type checks
            // below use the first entry.
            for (int i = 0; i < weapons.Length; i++)
            {
                if (weapons[i].Name == name)
                {
                    id = i;
                    sendHere = weapons[id].AllHere;
                    break;
                }
            }
            // When two-handed items are involved: if both slots hold two-handed items, everything
            // but the request is hidden and a two-handed request fills both slots; otherwise both
            // old objects are hidden and the request goes into TwoWeapon.
            if ((Hand2 == HandType.TwoHand && Hand1 != Hand2) || Hand1 == HandType.TwoHand || weapons[id].Hands == HandType.TwoHand)
            {
                if (Hand1 == HandType.TwoHand && Hand2 == Hand1)
                {
                    foreach (WeaponObject weapon in weapons)
                    {
                        if (weapon.Name != name)
                        {
                            weapon.AllHere.SetActive(false);
                        }
                    }
                    if (weapons[id].Hands == HandType.TwoHand)
                    {
                        OneWeapon = weapons[id].Name;
                        TwoWeapon = weapons[id].Name;
                    }
                    else
                    {
                        OneWeapon = weapons[id].Name;
                    }
                }
                else
                {
                    if (oldWeapon2)
                    {
                        oldWeapon2.SetActive(false);
                    }
                    if (oldWeapon1)
                    {
                        oldWeapon1.SetActive(false);
                    }
                    TwoWeapon = weapons[id].Name;
                }
            }
            else if (Hand1 == weapons[id].Hands || Hand2 == weapons[id].Hands)
            {
                if (Hand1 == weapons[id].Hands)
                {
                    oldWeapon1.SetActive(false);
                    OneWeapon = name;
                }
                else if (Hand2 == weapons[id].Hands)
                {
                    oldWeapon2.SetActive(false);
                    TwoWeapon = name;
                }
            }
            else if (Hand1 == HandType.None)
            {
                OneWeapon = weapons[id].Name;
            }
            else if (Hand2 == HandType.None)
            {
                TwoWeapon = weapons[id].Name;
            }
            sendHere.SetActive(true);
            if (Virtual.InNetwork())
            {
                if (OneWeapon == null)
                {
                    OneWeapon = string.Empty;
                }
                if (TwoWeapon == null)
                {
                    TwoWeapon = string.Empty;
                }
                // Nulls become empty strings so the RPC always carries two strings; OthersBuffered
                // keeps the call for peers that join later.
                View.RPC("SendNetWeapon", RPCMode.OthersBuffered, OneWeapon, TwoWeapon);
            }
            UpDownAnim.Play("Up");
            yield return new WaitForSeconds(UpDownAnim.GetClip("Up").length);
            // Activate lets the new item's script start, such as MainWeapon enabling fire;
            // DontRequireReceiver allows items without that method.
            sendHere.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
        }
    }
    [RPC]
    void SendNetWeapon(string weapon1,string weapon2){
        // Hides every remote model, then shows only those named in either slot.
        foreach (var Weapon in weapons)
        {
            Weapon.NetworkObject.SetActive(false);
            if (Weapon.Name == weapon1 || Weapon.Name == weapon2) {
                Weapon.NetworkObject.SetActive(true);
            }
        }
    }
}

[Serializable]
public class WeaponObject
{
    public string Name;
    public GameObject AllHere;
    public HandType Hands;
    public GameObject NetworkObject;
}
