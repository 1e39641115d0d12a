/*
 * Exposes a GameConfig field for the editor; its Awake does no work.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

public class PostFXController : MonoBehaviour {
    public GameConfig config;

    void Awake() {
    }
}
