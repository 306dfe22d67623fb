/*
 * Drives a light that must be lit by a chance-based attempt while the mobile light control is on.
 * Each attempt plays the reload clip, then succeeds for rolls 501 to 999 out of 0 to 999 and keeps
 * the light on for 80 seconds; a failed attempt starts another, and turning the control off resets
 * the timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Lighter : MonoBehaviour {
    public GameObject light;
    public GameObject MpLight;
    public Animation animHere;
    public AnimPack anims;
    public Mobile mobile;
    private float timer = 0;
    private bool Trying;
    void Start () {
        StartCoroutine("TryStart");
    }
    void Update () {
        mobile.ShowTheLight();
        if (mobile.Light) {
            if (timer < Time.timeSinceLevelLoad && Trying == false) {
                StartCoroutine("TryStart");
                light.SetActive(false);
            }
            else if (Trying == false && timer > Time.timeSinceLevelLoad) {
                animHere.CrossFade(anims.Idle);
            }
        }
        else {
            Trying = false;
            light.SetActive(false);
            timer = 0;
        }
    }
    IEnumerator TryStart() {
        if (mobile.Light) {
            Trying = true;
            int start = UnityEngine.Random.Range(0, 1000);
            animHere.CrossFade(anims.Reload);
            yield return new WaitForSeconds(animHere[anims.Reload].length);
            if (start > 500) {
                timer = Time.timeSinceLevelLoad + 80;
                Trying = false;
                light.SetActive(true);
            }
            else {
                StartCoroutine("TryStart");
            }
        }
        else {
            Trying = false;
            timer = 0;
        }
    }
}
