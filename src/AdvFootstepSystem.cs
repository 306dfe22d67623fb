/*
 * Plays footstep, jump and landing sounds that match the surface under the object. Each frame,
 * Update measures speed from how far the transform moved. CheckFoot then picks a stride band from
 * that speed and decides whether a step is due. It raycasts down, reads a texture name from a
 * terrain's splat mix or the hit renderer's main texture, and matches that name to a texture group
 * in the band. PlayStepSound picks the clip array for a move, jump or landing, and PickAndPlay
 * sets the volume and plays through FootStepSoundController's rotating pool of child AudioSources.
 * Start builds that controller, so it must run before Update.
 */
using UnityEngine;

/// <summary>
/// A set of surface textures that share sounds; a surface belongs to the first group holding a
/// texture with the same name, and the clip array is chosen by event type.
/// </summary>
[System.Serializable]
public class TextureGroup {
    public string name;
    public Texture2D[] textures;
    public AudioClip[] moveClips;
    public AudioClip[] jumpClips;
    public AudioClip[] landingClips;
}

/// <summary>
/// One speed band; bands are scanned in array order against maxStrideSpeed, so they work as
/// intended only when sorted by rising maxStrideSpeed.
/// </summary>
[System.Serializable]
public class StrideToSound {
    public string name;
    public float strideLength;
    public float maxStrideSpeed;
    public TextureGroup[] textureGroups;
}

/// <summary>
/// Shared per-foot state: the AudioSource pool, where the last step played, the last clip index and
/// the pool rotation counter.
/// </summary>
class FootStepSoundController{
    public AudioSource[] audioSources;
    public Vector3 lastPos;
    /// <summary>
    /// Starts at -1 so the first pick never matches and is never rerolled.
    /// </summary>
    public int lastClipIndex = -1;
    public int whichAudio;
    /// <summary>
    /// Taken from the first pool source; with an empty pool it stays 1.
    /// </summary>
    public float originalVolume = 1f;
    public Transform trans;
    /// <summary>
    /// True while the ray last found ground; in single-foot mode a step sounds only on the frame
    /// this turns from false to true.
    /// </summary>
    public bool footGrounded;

    public FootStepSoundController(Transform t, AudioSource[] asrcs){
        trans = t;
        audioSources = asrcs;
        if(asrcs.Length > 0) 
            originalVolume = asrcs[0].volume;
    }
    /// <summary>
    /// Scans the pool starting at whichAudio for a source that is not playing and plays the clip
    /// there; if every source is busy or the pool is empty, it logs a warning and returns false.
    /// </summary>
    public bool Step(AudioClip clip, float volume){
        bool foundValidAudio = false;
        int index = 0;
        if(audioSources == null) return false;

        for(int i = 0; i < audioSources.Length; i++){
            index = (i + whichAudio) % audioSources.Length; // rotate through audio
            if(!audioSources[index].isPlaying){
                foundValidAudio = true;
                // The rotation moves on by one place, not to just past the chosen source: with 3
                // sources, whichAudio 1 and source 1 busy, source 2 plays and whichAudio becomes
                // 2.
                whichAudio++;
                whichAudio %= audioSources.Length;
                break;
            }
        }

        if(foundValidAudio){
            audioSources[index].clip = clip;
            audioSources[index].PlayOneShot(clip, volume);
            // Updated only when a sound actually plays, so stride distance is measured from the
            // last audible step.
            lastPos = trans.position;
        }
        else {
            Debug.LogWarning("AdvancedFootstepSystem: Out of available audio sources, consider adding more Foot Audio Objects");
        }

        return foundValidAudio;
    }
}


public class AdvFootstepSystem : MonoBehaviour {
    public Renderer InvTexture;
    public Texture DefaultTexture;
    /// <summary>
    /// Speed bands; with none, only single-foot, jump and landing events can sound, and they use
    /// the default clips.
    /// </summary>
    public StrideToSound[] mapStrideToTextureGroups;
    /// <summary>
    /// Length of the downward ray; no hit means the foot counts as airborne.
    /// </summary>
    public float maxCheckLength = 1.2f;
    public float minVelocity = 0.01f;
    /// <summary>
    /// Seconds after level load during which no sound plays while grounded state is still tracked.
    /// </summary>
    public float initialSilence = 1f;
    public ChoiceType choiceType;
    public AudioClip[] defaultMoveClips;
    public AudioClip defaultJumpClip;
    public AudioClip defaultLandClip;
    public bool singleFoot;
    public bool nonConsecutive;
    public float volumeVariance;
    public bool fasterIsLouder;
    
    private Vector3 footLastPos;
    private Vector3 playerLastPos;
    private float curVelocity;
    /// <summary>
    /// Top of the loudness scale; it starts at 1 and Start only raises it, so it is never below 1.
    /// </summary>
    private float maxVelocityGiven = 1;
    private FootStepSoundController footController;
    private CharacterController charController;
    private bool wasGrounded;
    private bool warned; 
    
    /// <summary>
    /// Name of the last surface texture that matched a group; it keeps its old value when a surface
    /// does not match.
    /// </summary>
    public string NameCurTexture;
    private Vector3 down;

    /// <summary>
    /// Builds the controller from every AudioSource in the children. It looks for a
    /// CharacterController on this object and then anywhere under the root.
    /// </summary>
    void Start(){
        down = Vector3.down;

        footController = new FootStepSoundController(transform, GetComponentsInChildren<AudioSource>());
        playerLastPos = transform.position;
        charController = GetComponent<CharacterController>();
        if(charController == null)
            charController = transform.root.GetComponentInChildren<CharacterController>();

        if(charController != null)
            wasGrounded = charController.isGrounded;

        // Uses the fastest band's maxStrideSpeed as full loudness, so a band max of 6 means 6
        // units per second plays at volume 1.
        if(fasterIsLouder && mapStrideToTextureGroups.Length > 0){
            for(int i = 0; i < mapStrideToTextureGroups.Length; i++){
                if(mapStrideToTextureGroups[i].maxStrideSpeed > maxVelocityGiven){
                    maxVelocityGiven = mapStrideToTextureGroups[i].maxStrideSpeed;
                }
            }
        }
    }

    void Update(){
        if(warned) return;

        // calculate player speed
        float distTraveled = (playerLastPos - transform.position).magnitude;

        // The threshold is applied to the speed, so the same movement counts at any frame rate.
        if(distTraveled / Time.deltaTime > minVelocity){
            // Speed in units per second: moving 0.1 units in a 0.02 s frame gives 5. The stride
            // bands, minVelocity in CheckFoot and the loudness scale are all compared against it.
            curVelocity = distTraveled / Time.deltaTime;
        }
        else{
            curVelocity = 0;
        }
        playerLastPos = transform.position;

        // During the silence period grounded state is still recorded, so touching down at spawn is
        // not heard as a landing or a first step.
        if(Time.timeSinceLevelLoad < initialSilence){
            if(singleFoot){
                RaycastHit hit;
                if(Physics.Raycast(transform.position, down, out hit, maxCheckLength)) {
                    // Marking the foot grounded here means single-foot mode waits for the foot to
                    // leave the ground before its first step.
                    footController.footGrounded = true;
                }
             }
             else if(charController){
                wasGrounded = charController.isGrounded;
            }
            return;
        }

        // Regular steps (zDir 0) are checked every frame; CheckFoot decides whether one is due.
        if(footController.audioSources != null)
            CheckFoot(ref footController, 0);

        if(charController){
            // Leaving the ground is a jump (zDir 1) and touching down is a landing (zDir -1),
            // found by comparing with last frame's isGrounded.
            if(wasGrounded && !charController.isGrounded){
                CheckFoot(ref footController, 1);
            }
            else if(!wasGrounded && charController.isGrounded){
                CheckFoot(ref footController, -1);
            }

            wasGrounded = charController.isGrounded;
        }
    }

    /// <summary>
    /// Returns whether a sound played. zDir is 0 for a move, 1 for a jump and -1 for a landing.
    /// Every event needs curVelocity above minVelocity, so a landing with no horizontal speed stays
    /// silent.
    /// </summary>
    bool CheckFoot(ref FootStepSoundController footSoundController, int zDir){
        bool playedSound = false;
        int strideIndex = -1;

        // This is the squared distance, and strideLength is compared against it directly: a
        // strideLength of 4 triggers after 2 units of travel.
        float distTraveled = (transform.position - footSoundController.lastPos).sqrMagnitude;

        if(mapStrideToTextureGroups.Length > 0){
            int index = 1;

            // Stops at the first entry whose max holds curVelocity. With maxes 1, 3, 6 and a value
            // of 2, entry 1 is chosen. Faster than every max, the loop runs out and the last entry
            // is used, and with a single entry it is always entry 0.
            for(; index < mapStrideToTextureGroups.Length; index++){
                if(curVelocity <= mapStrideToTextureGroups[index - 1].maxStrideSpeed){
                    break;
                }
            }

            // strideIndex stays -1 only when there are no bands, and that sends every sound to the
            // defaults.
            strideIndex = index - 1;
        }

        if(curVelocity > minVelocity){
            // A sound is due in single-foot mode, on a jump or landing, or once the band's
            // strideLength is reached.
            if(singleFoot || (zDir != 0) || ((strideIndex >=0) && (distTraveled >= mapStrideToTextureGroups[strideIndex].strideLength))){
                string textureName = null;
                RaycastHit hit;

                if(Physics.Raycast(transform.position, down, out hit, maxCheckLength)) {
                    // In single-foot mode, a foot that is still grounded makes no new sound; it
                    // must first leave the ground.
                    if(singleFoot && footSoundController.footGrounded) return false;

                    footSoundController.footGrounded = true;

                    int i;
                    // With no bands there is no texture lookup, and PlayStepSound receives i = -1,
                    // which it only reaches with strideIndex < 0.
                    if(strideIndex < 0){
                        if(zDir > 0){
                            playedSound = PlayStepSound(ref footSoundController, strideIndex, -1, zDir);
                        }
                        else{
                            playedSound = PlayStepSound(ref footSoundController, strideIndex, -1, zDir);
                        }
                    }
                    else {
                        // terrain texturing
                        if(hit.collider.GetComponent<TerrainCollider>() != null){
                            Terrain terrain = hit.collider.GetComponent<Terrain>();
                            TerrainData tData = terrain.terrainData;

                            // Maps world position relative to the terrain origin into alphamap
                            // cells: terrain at x 0, size 100, alphamapWidth 512 and position x 25
                            // give 128.
                            int texMapX = (int)(((transform.position.x - hit.transform.position.x) / tData.size.x) * tData.alphamapWidth);
                            int texMapZ = (int)(((transform.position.z - hit.transform.position.z) / tData.size.z) * tData.alphamapHeight);

                            // Reads one cell; the third dimension holds one weight per splat
                            // layer.
                            float[,,] alphas = tData.GetAlphamaps(texMapX, texMapZ, 1, 1);

                            // get the mix for textures
                            float[] pointOfMix = new float[alphas.GetUpperBound(2) + 1];
                            for(int x = 0; x < pointOfMix.Length; x++){
                                pointOfMix[x] = alphas[0, 0, x];
                            }

                            // Picks the heaviest layer; ties keep the earlier one, and all-zero
                            // weights give layer 0.
                            if(choiceType == ChoiceType.Predominant){
                                // get max index
                                float max = 0;
                                int maxIndex = 0;
                                for(int x = 0; x < pointOfMix.Length; x++){
                                    if(max < pointOfMix[x]){
                                        maxIndex = x;
                                        max = pointOfMix[x];
                                    }
                                }
                                
                                textureName = tData.splatPrototypes[maxIndex].texture.name;
                            }
                            else{
                                // roll the dice
                                int choice = 0;
                                // Turns the weights into running totals: weights 0.2, 0.5, 0.3
                                // become 0.2, 0.7, 1.0, so a roll of 0.65 stops at layer 1.
                                for(int x = 1; x < pointOfMix.Length; x++){
                                    pointOfMix[x] += pointOfMix[x - 1];
                                }
                                
                                float rnd = UnityEngine.Random.value;
                                for(; choice < pointOfMix.Length; choice++){
                                    if(rnd < pointOfMix[choice]){
                                        break;
                                    }
                                }
                                // Covers a roll at or above the last total, for example when the
                                // weights sum to less than 1.
                                if(choice >= pointOfMix.Length) choice = pointOfMix.Length - 1;

                                textureName = tData.splatPrototypes[choice].texture.name;
                            }

                            // find first matching group
                            i = 0;

                            // On a match, i-- undoes the loop's i++, so i ends at the matching
                            // group. With no match, i ends at textureGroups.Length, which
                            // PlayStepSound treats as "use defaults".
                            for(bool found = false; ((i < mapStrideToTextureGroups[strideIndex].textureGroups.Length) && (!found)); i++){
                                for (int j = 0; j < mapStrideToTextureGroups[strideIndex].textureGroups[i].textures.Length; j++) {
                                    if(mapStrideToTextureGroups[strideIndex].textureGroups[i].textures[j].name == textureName){
                                        NameCurTexture = textureName;
                                        found = true;
                                        // InvTexture shows the matched texture; on terrain it is
                                        // left unchanged when nothing matches.
                                        InvTexture.material.mainTexture = mapStrideToTextureGroups[strideIndex].textureGroups[i].textures[j];
                                        i--;
                                        break;
                                    }
                                }
                            }

                            playedSound = PlayStepSound(ref footSoundController, strideIndex, i, zDir);
                        }
                        else{
                            // A non-terrain hit with no Renderer plays nothing.
                            Renderer rend = hit.collider.GetComponent<Renderer>();

                            if(rend != null){
                                if(rend.material != null && rend.material.mainTexture != null)
                                    textureName = rend.material.mainTexture.name;

                                // Length is the "no group" index, so an unnamed or unmatched
                                // texture falls back to the default clips and DefaultTexture.
                                i = mapStrideToTextureGroups[strideIndex].textureGroups.Length; // use default if we can't identify through texture name
                                InvTexture.material.mainTexture = DefaultTexture;

                                if(textureName != null && textureName != string.Empty){
                                    i = 0;
                                    for(bool found = false; ((i < mapStrideToTextureGroups[strideIndex].textureGroups.Length) && (!found)); i++){
                                        for (int j = 0; j < mapStrideToTextureGroups[strideIndex].textureGroups[i].textures.Length; j++) {
                                            if(mapStrideToTextureGroups[strideIndex].textureGroups[i].textures[j].name == textureName){
                                                NameCurTexture = textureName;
                                                found = true;
                                                i--;
                                                break;
                                            }
                                        }
                                    }
                                }

                                playedSound = PlayStepSound(ref footSoundController, strideIndex, i, zDir);
                            }
                        }
                    }
                }
                else if(footSoundController.footGrounded){
                    footSoundController.footGrounded = false;
                }
            }
        }

        return playedSound;
    }

    /// <summary>
    /// Falls back to the default clips when there are no bands, no group matched, or the group has
    /// no move clips; in that case an empty moveClips array overrides even a group's jump and
    /// landing clips. Otherwise it picks by zDir.
    /// </summary>
    bool PlayStepSound(ref FootStepSoundController footSoundController, int strideIndex, int i, int zDir){
        bool playedSound = false;

        // A fallback jump or landing uses defaultJumpClip or defaultLandClip when one is set, and
        // defaultMoveClips otherwise.
        if(strideIndex < 0 || i == mapStrideToTextureGroups[strideIndex].textureGroups.Length || (mapStrideToTextureGroups[strideIndex].textureGroups[i].moveClips.Length == 0)){
            // use default sounds
            playedSound = PickAndPlay(zDir > 0 && defaultJumpClip ? new[] { defaultJumpClip } : zDir < 0 && defaultLandClip ? new[] { defaultLandClip } : defaultMoveClips, footSoundController);
        }
        else if(zDir == 0){
            playedSound = PickAndPlay(mapStrideToTextureGroups[strideIndex].textureGroups[i].moveClips, footSoundController);
        }
        else if(zDir > 0){
            playedSound = PickAndPlay(mapStrideToTextureGroups[strideIndex].textureGroups[i].jumpClips, footSoundController);
        }
        else {
            playedSound = PickAndPlay(mapStrideToTextureGroups[strideIndex].textureGroups[i].landingClips, footSoundController);
        }

        return playedSound;
    }

    /// <summary>
    /// Returns false for an empty array, so an empty jump or landing array is silent without a
    /// warning.
    /// </summary>
    bool PickAndPlay(AudioClip[] clips, FootStepSoundController footSoundController){
        if(clips.Length > 0){
            int cv = UnityEngine.Random.Range(0, clips.Length);

            // Rerolls until the index differs from the last one; this needs at least two clips to
            // finish.
            while(nonConsecutive && (clips.Length > 1) && (cv == footSoundController.lastClipIndex))
                cv = UnityEngine.Random.Range(0, clips.Length);

            // One lastClipIndex is shared by every clip array, so the check compares indices that
            // may come from different arrays.
            footSoundController.lastClipIndex = cv;

            float volume = footSoundController.originalVolume;
            float vVar = UnityEngine.Random.Range(-volumeVariance, volumeVariance);

            // Moves the volume toward 1 by the speed share. With originalVolume 0.5, speed 3 and
            // max 6, fVar is 0.5 and volume becomes 0.75. The variance is also scaled from half to
            // full, so a roll of 0.2 becomes 0.15.
            if(fasterIsLouder){
                if(curVelocity > maxVelocityGiven) {
                    volume = 1;
                }
                else {
                    float fVar = (curVelocity / maxVelocityGiven);
                    volume += ((1 - volume) * fVar);
                    vVar = vVar / 2f + (vVar / 2f) * fVar; 
                }
            }            

            // The final volume stays within 0 and 1 even after variance; above the max speed the
            // base volume is 1 with full variance.
            volume = Mathf.Clamp(volume + vVar, 0, 1);

            return footSoundController.Step(clips[cv], volume);
        }

        return false;
    }
}
