/*
 * Plays a zombie sound, restarting it when it ends, while a spawned mob is close to the local
 * player. AutoUpdate reruns itself every 2 seconds to find the player and a nearby mob, and Update
 * ramps the volume toward 1 or 0 at one unit per second, stopping playback once silent.
 */
using UnityEngine;


public class ZombieSound : MonoBehaviour {
    MSpawn Spawn;
    private Transform myPlayer;
    private float dst = 10000;
    private float Nearest;
    Transform NearestMob;
    public AudioSource PlayHere;
    public AudioClip PlayThe;
    bool PlayNaw;
    float NawVolume;
	// Use this for initialization
	void Start () {
        Spawn = GetComponent<MSpawn>();
        Nearest = dst;
        AutoUpdate();
	}
	
	// Update is called once per frame
	void Update () {
        // The 400 limit is a squared distance, so the sound plays only with the chosen mob within
        // 20 units.
        if (Nearest < 400 && NearestMob)
        {
            if (!PlayHere.isPlaying)
            {
                PlayHere.clip = PlayThe;
                PlayHere.Play();
            }
            if (NawVolume > 1)
            {
                NawVolume = 1;
            }else if (NawVolume < 1){
                NawVolume += Time.deltaTime;
            }
            PlayHere.volume = NawVolume;
        }
        else {
            // Playback stops only after the volume has been clamped to 0, so a fade finishes
            // before the sound is cut.
            if (NawVolume == 0 && PlayHere.isPlaying) {
                PlayHere.Stop();
            }
            if (NawVolume > 0) {
                NawVolume -= Time.deltaTime;
            }
            else {
                NawVolume = 0;
            }
            PlayHere.volume = NawVolume;
        }
	}
    void AutoUpdate(){
        if (!myPlayer)
        {
            if (Virtual.Player)
            {
                myPlayer = Virtual.Player.transform;
            }
        }
        else {
            // The first mob closer than dst (squared 10000, i.e. 100 units) is taken, not
            // necessarily the closest one; with none that close the sound fades out.
            Nearest = dst;
            foreach (Transform mob in Spawn.mobs)
            {
                if (mob)
                {
                    float NawDist = (mob.position - myPlayer.position).sqrMagnitude;
                    if (NawDist < dst)
                    {
                        Nearest = NawDist;
                        NearestMob = mob;
                        break;
                    }
                }
            }
            // With no mobs at all Nearest is set to 1000, above the 400 limit, so the sound fades
            // out.
            if (Spawn.mobs.Count == 0)
            {
                 Nearest = 1000;
            }
        }
        Invoke("AutoUpdate", 2);
    }
}
