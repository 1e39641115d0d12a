/*
 * Asset holding an ordered array of lines that DialogController plays in sequence.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Dialog")]
public class Dialog : ScriptableObject
{
    public DialogLine[] lines;
}
