/*
 * Asset describing a speaker: name, avatar animator controller, text colour, voice clip and pitch
 * spread, all applied by DialogController per line.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Dialog Actor")]
public class DialogActor : ScriptableObject
{
    public string actorName;
    public RuntimeAnimatorController controller;
    public Color textColor;
    public AudioClip voice;
    public float randomPitch = 0.0f;
}
