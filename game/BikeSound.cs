/*
 * Drives the bike's audio. Looping engine and idle sources follow speed and throttle input, a gas
 * clip plays when the throttle is pressed, and a landing clip plays after a long enough time in
 * the air. Start adds one AudioSource per configured sound. FixedUpdate measures speed from
 * position change and tracks airtime using BikeControl's grounded flag. Update turns speed into
 * pitch and input into volume, scaled by the "Bike" level from the AudioManager.
 */
using UnityEngine;
public  class BikeSound : MonoBehaviour
{
    public  AudioClip EngineSound;

    public  AudioClip IdleSound;

    public  AudioClip[] GasSounds;

    public  AudioClip[] LandingSounds;

    public  float EngineVolume = 0.5f;

    public  float IdleVolume = 0.5f;

    public  float GasVolume = 0.5f;

    public  float LandingVolume = 0.5f;

    public  float MaxSpeed = 20;

    public  float MaxPitch = 1.3f;

    public  float MinPitch = 0.9f;

    public  float LandingDiff = 1;

    public  BikeControl bikeControl ;


    private AudioSource EngineSource ;

    private AudioSource IdleSource ;

    private AudioSource GasSource ;

    private AudioSource LandingSource ;

    /// <summary>
    /// Set once a gas clip starts, so holding the throttle does not retrigger it. Cleared when the
    /// vertical input drops to 0.1 or below.
    /// </summary>
    private bool PlayingGass = false;

    private Transform tr ;

    private Vector3 OldPos ;

    private float speed = 0;

    private float val = 0;

    private float volume = 0;

    private float newVolume = 0;

    private float newPitch = 0;

    private float flyTime = 0;

    public virtual void  Start()
    {
        tr = transform;
        OldPos = tr.position;
        speed = 0;
        val = 0;
        newVolume = 0;
        newPitch = 0;
        // volume is the "Bike" multiplier and stays 1 until the AudioManager supplies a level.
        volume = 1;
        if (EngineSound)
            EngineSource = AddSoundSource(EngineSound, EngineVolume, true, true);
        if (IdleSound)
            IdleSource = AddSoundSource(IdleSound, IdleVolume, true, true);
        // The gas and landing sources start with no clip; a random clip is assigned each time one
        // plays.
        if (GasSounds.Length > 0)
            GasSource = AddSoundSource(null, GasVolume, false, false);
        if (LandingSounds.Length > 0)
            LandingSource = AddSoundSource(null, LandingVolume, false, false);
    }

    public virtual AudioSource AddSoundSource(AudioClip clip, float volume, bool loop, bool playing)
    {
        AudioSource new_source = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
        new_source.volume = volume;
        new_source.clip = clip;
        new_source.loop = loop;
        if (playing)
            new_source.Play();
        return new_source;
    }

    public virtual void  FixedUpdate()
    {
        // Speed is the distance moved in the last physics step divided by that step. It has no
        // direction and includes vertical motion.
        speed = Vector3.Distance(OldPos, tr.position) / Time.fixedDeltaTime;
        OldPos = tr.position;
        if (bikeControl && LandingSource)
        {
            LandingSource.volume = LandingVolume * volume;
            if (bikeControl.bGrounded)
            {
                // A landing sound plays only when the bike touches down after more than
                // LandingDiff seconds in the air. Every grounded step resets the timer.
                if (flyTime > LandingDiff)
                    PlayLandingSound();
                flyTime = 0;
            }
            
            else
                flyTime += Time.fixedDeltaTime;
        }
    }

    public virtual void  Update()
    {
        if (Time.timeScale > 0)
        {
            if (AudioManager.audioManager)
                volume = AudioManager.audioManager.Get("Bike");
            // Pitch scales linearly with speed and is then clamped. With the defaults, speed 10
            // gives val 0.5 and pitch 0.9 + 0.4 × 0.5 = 1.1. Speed 30 would give 1.5 and is
            // clamped to 1.3.
            val = speed / MaxSpeed;
            newPitch = MinPitch + (MaxPitch - MinPitch) * val;
            newPitch = Mathf.Clamp(newPitch, MinPitch, MaxPitch);
            // Any vertical input, forward or back, targets full engine volume; no input targets a
            // tenth of it. newVolume moves at most one unit per second.
            if (Input.GetAxis("Vertical") != 0)
                newVolume = Mathf.MoveTowards(newVolume, EngineVolume * volume, Time.deltaTime);
            else
                newVolume = Mathf.MoveTowards(newVolume, EngineVolume * 0.1f * volume, Time.deltaTime);
            if (IdleSource)
            {
                IdleSource.pitch = Mathf.MoveTowards(IdleSource.pitch, newPitch, Time.deltaTime * 20);
                IdleSource.volume = Mathf.MoveTowards(IdleSource.volume, IdleVolume * volume, Time.deltaTime * 20);
            }
            
            if (EngineSource)
            {
                EngineSource.pitch = Mathf.MoveTowards(EngineSource.pitch, newPitch, Time.deltaTime * 20);
                EngineSource.volume = Mathf.MoveTowards(EngineSource.volume, newVolume, Time.deltaTime * 10);
            }
            
            if (GasSource)
            {
                GasSource.volume = GasVolume * volume;
                if (Input.GetAxis("Vertical") > 0.1f && !PlayingGass)
                    PlayGasSound();
                if (!(Input.GetAxis("Vertical") > 0.1f))
                    PlayingGass = false;
            }
        }
        
        else
        {
            if (IdleSource)
                IdleSource.volume = Mathf.MoveTowards(IdleSource.volume, 0, Time.deltaTime * 20);
            if (EngineSource)
                EngineSource.volume = Mathf.MoveTowards(EngineSource.volume, 0, Time.deltaTime * 20);
        }
    }

    public virtual void  PlayGasSound()
    {
        // While a clip is still playing nothing happens and PlayingGass stays false, so a held
        // throttle starts a new clip as soon as the current one ends.
        if (!GasSource.isPlaying)
        {
            PlayingGass = true;
            int r = Random.Range(0, GasSounds.Length);
            GasSource.clip = GasSounds[r];
            GasSource.Play();
        }
    }

    public virtual void  PlayLandingSound()
    {
        if (!LandingSource.isPlaying)
        {
            // With int bounds Random.Range excludes the upper bound, so the index runs from 0 to
            // Length − 1.
            int r = Random.Range(0, LandingSounds.Length);
            LandingSource.clip = LandingSounds[r];
            LandingSource.Play();
        }
    }
}
