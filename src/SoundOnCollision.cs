/*
 * Plays impact sounds at collision points and, when triggerOnStay is set, while rigidbodies move
 * inside this trigger. Collisions play at a volume from their relative speed. Trigger mode tracks
 * each entering rigidbody and plays again each time it has moved more than
 * triggerOnStayMoveDistance since its last sound. Every sound goes through PlaySound, which stays
 * silent in the first second after level load and during a shared cooldown, and picks a high or
 * low clip set by speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundOnCollision : MonoBehaviour
{
    public float minVelocity = 0.1f;
    public float minVolume = 0f;
    public float velocityToVolumeRatio = 0.1f;
    public float maxVolume = 1f;
    public float coolDownTime = 0.1f;
    public float highImpactThreshold = 2f;
    public bool triggerOnStay = false;
    public float triggerOnStayMoveDistance = 0.05f;
    public AudioClip[] lowImpactSounds;
    public AudioClip[] highImpactSounds;
    bool isCoolingDown = false;
    Vector3 lastPosition;
    Collider collider;

    struct SoundTriggerer
    {
        public Rigidbody rigidbody;
        public Vector3 lastPosition;
    }
    List<SoundTriggerer> triggerers;

    private void Awake()
    {
        triggerers = new List<SoundTriggerer>();
        collider = GetComponent<Collider>();
    }

    private void OnCollisionEnter(Collision other)
    {
        // Squared values skip a square root. With minVelocity 0.1, any speed under 0.1 is dropped.
        if (other.relativeVelocity.sqrMagnitude < minVelocity * minVelocity)
        {
            return;
        }
        PlaySound(other.contacts[0].point, other.relativeVelocity.magnitude);
    }

    void Update()
    {
        if (triggerOnStay == false || triggerers.Count < 1)
        {
            return;
        }
        // A body destroyed inside the trigger sends no exit, so it is dropped here.
        triggerers.RemoveAll(t => !t.rigidbody);
        for (var i = 0; i < triggerers.Count; i++)
        {
            // item is a struct copy, so the new position has to be written back into the list.
            var item = triggerers[i];
            var pos = triggerers[i].rigidbody.transform.position;
            if ((item.lastPosition - pos).sqrMagnitude > triggerOnStayMoveDistance * triggerOnStayMoveDistance)
            {
                // A fixed speed of 1 gives a volume of velocityToVolumeRatio, clamped, and a
                // low-impact clip unless highImpactThreshold is below 1.
                PlaySound(collider.ClosestPoint(pos), 1f);
                item.lastPosition = pos;
                triggerers[i] = item;
            }
        }
    }

    bool AlreadyTriggering(SoundTriggerer triggerer)
    {
        foreach (var tr in triggerers)
        {
            if (tr.rigidbody == triggerer.rigidbody)
            {
                return true;
            }
        }
        return false;
    }

    void OnTriggerEnter(Collider other)
    {
        if (triggerOnStay == false)
        {
            return;
        }
        if (other.isTrigger)
        {
            return;
        }
        // The body is found through the parent chain, so several child colliders of one body share
        // one entry, and the duplicate check stops repeated adds.
        var crb = other.GetComponentInParent<Rigidbody>();
        if (crb)
        {
            var trigger = new SoundTriggerer();
            trigger.rigidbody = crb;
            trigger.lastPosition = crb.transform.position;
            if (AlreadyTriggering(trigger) == false)
            {
                triggerers.Add(trigger);
            }
            // A sound is attempted on every entry, even when the body is already tracked.
            PlaySound(collider.ClosestPoint(trigger.lastPosition), 1f);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (triggerOnStay == false)
        {
            return;
        }
        if (other.isTrigger)
        {
            return;
        }
        var crb = other.GetComponentInParent<Rigidbody>();
        if (crb)
        {
            // Going backwards keeps RemoveAt from skipping entries. Any collider of the body
            // leaving drops it, even if others are still inside.
            for (var i = triggerers.Count - 1; i >= 0; i--)
            {
                if (triggerers[i].rigidbody == crb)
                {
                    triggerers.RemoveAt(i);
                }
            }
        }
    }

    void PlaySound(Vector3 position, float velocity)
    {
        if (Time.timeSinceLevelLoad < 1f)
        {
            return;
        }
        if (isCoolingDown)
        {
            return;
        }
        AudioClip clip = GetSound(velocity);
        if (clip)
        {
            // For example, speed 5 with ratio 0.1 gives 0.5, which is then held between minVolume
            // and maxVolume.
            var vol = Mathf.Clamp(velocity * velocityToVolumeRatio, minVolume, maxVolume);
            AudioSource.PlayClipAtPoint(clip, position, vol);
        }
        // The cooldown starts even when no clip was found, so a missed sound still blocks others.
        StartCoroutine(CoolDown());
    }

    AudioClip GetSound(float velocity)
    {
        // A speed exactly equal to the threshold gets a low-impact clip.
        if (velocity > highImpactThreshold)
        {
            return highImpactSounds[Random.Range(0, highImpactSounds.Length)];
        }
        return lowImpactSounds[Random.Range(0, lowImpactSounds.Length)];
    }

    /// <summary>
    /// One flag covers all callers, so for coolDownTime seconds of scaled time every sound from
    /// this component is suppressed.
    /// </summary>
    IEnumerator CoolDown()
    {
        isCoolingDown = true;
        yield return new WaitForSeconds(coolDownTime);
        isCoolingDown = false;
    }
}
