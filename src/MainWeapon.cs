/*
 * Runs one held weapon: each frame while the inventory menu is "Game" it updates the on-screen
 * info, the light, the projectile and muzzle visuals, starts firing or reloading from the mobile
 * controls, and picks a movement animation from RC's state and run flag. Nothing fires or animates
 * until Activate sets CanDO, which Weapons sends after its raise animation. Fire and Reload run as
 * coroutines guarded by fireNaw and reloading, so only one of each is started at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MainWeapon : MonoBehaviour {
    public string MyAmmoTag;
    /// <summary>
    /// Stays false until Activate is called; gates both firing and the movement animations.
    /// </summary>
    private bool CanDO = false;

    private bool reloading;
    public int AmmoMax;
    /// <summary>
    /// Rounds in the loaded magazine; starts at 0, so a reload or refill is needed before the first
    /// shot.
    /// </summary>
    private int Ammo;
    public Inventory3D Inv;
    private bool fireNaw;
    private bool CanFire = true;


    public Mobile mobile;
    public Animation Anim;
    public AnimPack Anims;
    public RigidControl RC;

    public float bulletSpeed = 6f;

    public GameObject FireMuzzle;
    public AudioSource FireSoundPlay;
    public AudioClip[] FireClips;
    public AudioClip ReloadClip;

    public Transform FirePos;
    public GameObject Bullet;
    public Transform mainCam;

    public float FireWait = 0.5f;
    public float DMG = 50;
    public bool needReload = true;

    private bool Aiming;

    public GameObject Snarad;
    public bool UsedSnarad;
    public GameObject LightObject;


    public string WeaponName;
    void Start() {
        if (!mainCam) {
            mainCam = Camera.main.transform;
        }
        if (FireMuzzle) {
            FireMuzzle.SetActive(false);
        }
    }
    void Update(){
        mobile.ShowNawWeaponInfo(WeaponName,string.Empty + Ammo + "/" + Inv.CountItem(MyAmmoTag));
        if (Inv.CurMenu == "Game") {
            mobile.ShowAim();
            mobile.ShowReload();

            if (mobile.Light && LightObject) {
                LightObject.SetActive(true);
            }
            else if (LightObject) {
                LightObject.SetActive(false);
            }
            if (LightObject) {
                mobile.ShowTheLight();
            }
         
            // The Snarad object is visible only while reserve ammo of MyAmmoTag remains and no
            // shot is in progress.
            if (UsedSnarad && fireNaw == false)
            {
                if (Inv.CountItem(MyAmmoTag) == 0)
                {
                    Snarad.SetActive(false);
                }
                else
                {
                    Snarad.SetActive(true);
                }
            }
            if (FireMuzzle && fireNaw == false && FireMuzzle.activeSelf == true)
            {
                FireMuzzle.SetActive(false);
            }

            if (Ammo > AmmoMax) {
                Ammo = AmmoMax;
            }

            // Firing needs the weapon activated, a round loaded, no shot or reload running and the
            // player not running.
            if (mobile.Fire && CanDO && Ammo > 0 && fireNaw == false && reloading == false && RC.run == false && Inv.CurMenu == "Game")
         {
                StartCoroutine("Fire");
            }
            if (mobile.Reload && reloading == false && Inv.CountItem(MyAmmoTag) > 0 && Ammo < AmmoMax && needReload == true)
            {
                StartCoroutine("Reload");
            }
            else if (Inv.CountItem(MyAmmoTag) > 0 && Ammo == 0 && needReload == false){
                Inv.MinusItem(MyAmmoTag, 1, false);
                Ammo = AmmoMax;
            }

            if (mobile.AimNaw)
            {
                Aiming = true;
            }
            else {
                Aiming = false;
            }


            if (CanDO && fireNaw == false)
            {
                // When not aiming, or when running, the clip is chosen by RC.state 0, 1 or 2 and
                // by whether the x or y input is nonzero; aiming without running holds AimIdle.
                if (Aiming == false || RC.run == true)
                {
                    if (mobile.x != 0 || mobile.y != 0) {
                        if (RC.state == 0 && RC.run == false)
                        {
                            Anim.CrossFade(Anims.Walk);
                        }
                        else if (RC.state == 0 && RC.run == true)
                        {
                            Anim.CrossFade(Anims.Run);
                        }
                        else if (RC.state == 1)
                        {
                            Anim.CrossFade(Anims.CWalk);
                        }
                        else if (RC.state == 2)
                        {
                            Anim.CrossFade(Anims.PWalk);
                        }
                    }
                    else
                    {
                        if (RC.state == 0)
                        {
                            Anim.CrossFade(Anims.Idle);
                        }
                        else if (RC.state == 1)
                        {
                            Anim.CrossFade(Anims.CIdle);
                        }
                        else if (RC.state == 2)
                        {
                            Anim.CrossFade(Anims.PIdle);
                        }
                    }
                }
                else {
                    Anim.CrossFade(Anims.AimIdle);
                }
            }
        }
    }
    IEnumerator Reload(){
        reloading = true;
        // Layer 1 puts the reload clip above the layer-0 movement clips that Update keeps
        // crossfading.
        Anim[Anims.Reload].layer = 1;
        Anim.CrossFade(Anims.Reload);
        FireSoundPlay.clip = ReloadClip;
        FireSoundPlay.Play();
        yield return new WaitForSeconds(Anim[Anims.Reload].length);
        // Each reload uses one inventory item and sets Ammo to AmmoMax whatever was still loaded:
        // with AmmoMax 30 and 12 left, one item is spent and Ammo becomes 30.
        Inv.MinusItem(MyAmmoTag, 1, false);
        Ammo = AmmoMax;
        reloading = false;
    }
    IEnumerator Fire(){
        int RandomAnim = 0;
        fireNaw = true;
        if (!Aiming)
        {
            RandomAnim = UnityEngine.Random.Range(0, Anims.Fire.Length);
            Anim[Anims.Fire[RandomAnim]].layer = 1;
            Anim.CrossFade(Anims.Fire[RandomAnim]);
        }
        else {
            Anim[Anims.AimFire].layer = 1;
            Anim.CrossFade(Anims.AimFire);
        }

        if (FireMuzzle)
        {
            FireMuzzle.SetActive(true);
        }
        FireSoundPlay.clip = FireClips[UnityEngine.Random.Range(0, FireClips.Length)];
        FireSoundPlay.Play();
        // The shot is released halfway through the fire clip: for a 0.8 s clip the bullet spawns
        // at 0.4 s and the muzzle hides at 0.8 s, then FireWait adds the cooldown before fireNaw
        // clears.
        if (!Aiming)
        {
            yield return new WaitForSeconds(Anim[Anims.Fire[RandomAnim]].length / 2);
        }
        else {
            yield return new WaitForSeconds(Anim[Anims.AimFire].length / 2);
        }
        Ammo -= 1;
        GameObject bullet = null;
        // Outside a network session the bullet is a local instance; inside one it is created with
        // Network.Instantiate in group 4 so other peers see it.
        if (!Virtual.InNetwork())
        {
            bullet = (GameObject)Instantiate(Bullet, FirePos.position, FirePos.rotation);
        }
        else {
            bullet = (GameObject)Network.Instantiate(Bullet, FirePos.position, FirePos.rotation, 4);
        }
        // The push follows the camera's forward direction scaled by bulletSpeed, not the FirePos
        // rotation.
        bullet.GetComponent<Rigidbody>().AddForce(mainCam.forward * bulletSpeed);
        Bullet bul = bullet.GetComponent<Bullet>();
        bul.dmg = DMG;
        bul.myStartCollider = GetComponent<Collider>();
        if (!Aiming)
        {
            yield return new WaitForSeconds(Anim[Anims.Fire[RandomAnim]].length / 2);
        }
        else
        {
            yield return new WaitForSeconds(Anim[Anims.AimFire].length / 2);
        }
        if (FireMuzzle)
        {
            FireMuzzle.SetActive(false);
        }
        yield return new WaitForSeconds(FireWait);
        fireNaw = false;
    }
    public void Activate(){
        CanDO = true;
    }
}
