/*
 * Only holds a GameConfig reference assigned on a scene object.
 */
using UnityEngine;

public class GameConfigController : MonoBehaviour {
    public GameConfig config;
}
