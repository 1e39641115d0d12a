/*
 * Shrinks the first-person player from a start height to an end height set by difficulty, resizing
 * the character controller, camera, fog and position to match. Awake reads both heights in cm
 * (times 0.01 gives m) and the curve. It turns them into scales relative to referenceHeight and
 * applies progress 0. After StartShrinking, Update advances progress at shrinkRate. Every change
 * goes through SetProgress, which also fires onShrink.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityStandardAssets.Characters.FirstPerson;

/// <summary>
/// The scale argument is relative, scale / maxScale, so it starts at 1.
/// </summary>
public class ShrinkingEvent : UnityEvent<float, float> { } // progress, scale

public class Shrinking : MonoBehaviour {
    public const float MIN_HEIGHT = 0.1f; // m

    public float referenceHeight = 1.8f; // m
    public float minScale = 0.1f; // % realative to maxScale
    public AnimationCurve shrinkScale;
    public float delay = 0.0f; // s
    /// <summary>
    /// Percent per second: Update multiplies by 0.01, so a rate of 1 takes 100 s from 0 to 1. Awake
    /// multiplies it by the difficulty's shrinkSpeed.
    /// </summary>
    public float shrinkRate = 1.0f; // %/s

    public float startFOV = 60.0f; // deg
    public float endFOV = 66.0f; // deg

    public float startFogDensity = 0.02f;
    public float endFogDensity = 0.12f;

    public ShrinkingEvent onShrink;
    public UnityEvent onMinimumReached;

    public ShrinkingHud shrinkingHud;

    public GameConfig config;

    private CharacterController characterController;
    private Rigidbody characterRigidbody;
    private FirstPersonController fpsController;
    private Camera cam;

    private float originalStepOffset, originalSkinWidth, originalNearClip;
    private float shrinkProgress;
    private float maxScale, startHeight, endHeight;
    private float inverseMaxScale;

    private float scale = 1.0f;

    private bool isShrinking = false;

    private void Awake() {
        if (!config) Debug.LogError("GameConfig isnt set up in Shrinking");
        DifficultySetting d = config.GetDifficulty();
        shrinkRate *= d.shrinkSpeed;
        characterController = GetComponent<CharacterController>();
        characterRigidbody = characterController.GetComponent<Rigidbody>();
        fpsController = GetComponent<FirstPersonController>();
        cam = Camera.main;
        originalStepOffset = characterController.stepOffset;
        originalSkinWidth = characterController.skinWidth;
        originalNearClip = cam.nearClipPlane;
        if (onShrink == null)
            onShrink = new ShrinkingEvent();
        if (onMinimumReached == null)
            onMinimumReached = new UnityEvent();
        SetStartHeight(d.startHeight * 0.01f);
        SetEndHeight(d.endHeight * 0.01f);
        SetCurve(config.shrinkingCurves[d.shrinkingCurve]);
        transform.localScale = Vector3.one * maxScale;
        // Scales the start height above the origin by the same factor as the body.
        transform.position = new Vector3(transform.position.x, transform.position.y * maxScale, transform.position.z);
        if (shrinkingHud) shrinkingHud.gameObject.SetActive(true);
        SetProgress(0.0f);
    }

    public void SetStartHeight(float startHeight) {
        this.startHeight = startHeight;
        // Example: a start height of 0.9 m against a reference of 1.8 m gives maxScale 0.5.
        maxScale = startHeight / referenceHeight;
        inverseMaxScale = 1.0f / maxScale;
        UpdateMinScale();
    }

    public void SetEndHeight(float endHeight) {
        this.endHeight = endHeight;
        UpdateMinScale();
    }

    public void UpdateMinScale() {
        // Works out as endHeight / referenceHeight. Example: 0.18 m gives 0.1.
        minScale = endHeight / startHeight * maxScale;
    }

    public void StartShrinking() {
        isShrinking = true;
    }

    /**
     * Sets the shrinking curve.
     *      curve, shrinking animation curve
     */
    public void SetCurve(AnimationCurve curve) {
        shrinkScale = curve;
        SetProgress(shrinkProgress);
    }

    /**
     * Sets the shrinking progress.
     *      progress, [0, 1] animation progress
     */
    public void SetProgress(float progress) {
        // Read before the scale changes; it is needed for the position correction at the end.
        float oldSize = GetSize();

        shrinkProgress = progress;
        // A curve value of 1 keeps maxScale and 0 gives minScale.
        float t = 1.0f - shrinkScale.Evaluate(shrinkProgress);

        scale = Mathf.Lerp(maxScale, minScale, t);

        characterController.stepOffset = originalStepOffset * scale;
        characterController.skinWidth = originalSkinWidth * scale;
        fpsController.SetScale(scale);
        cam.nearClipPlane = originalNearClip * scale;
        // Uses absolute height. Example: 1.8 m gives 0, so startFOV; 0.18 m gives 0.9.
        float fovLerp = 1.0f - GetSize() / referenceHeight;
        cam.fieldOfView = Mathf.Lerp(startFOV, endFOV, fovLerp);
        RenderSettings.fogDensity = Mathf.Lerp(startFogDensity, endFogDensity, fovLerp);
        transform.localScale = new Vector3(scale, scale, scale);
        onShrink.Invoke(progress, scale * inverseMaxScale);

        float newSize = GetSize();
        // The body is lowered by half the height lost, with interpolation off during the direct
        // position write. Example: 1.8 to 1.6 m lowers it by 0.1 m.
        characterRigidbody.interpolation = RigidbodyInterpolation.None;
        characterRigidbody.transform.position = characterRigidbody.transform.position - Vector3.up * 0.5f * (oldSize - newSize);
        characterRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
    }

    public float GetProgress() {
        return shrinkProgress;
    }

    public float GetScale() {
        return scale;
    }

    public float GetMaxScale() {
        return maxScale;
    }

    public float GetRelativeScale() {
        return scale * inverseMaxScale;
    }

    public float GetSize() {
        return scale * referenceHeight;
    }

    public float GetStartSize() {
        return startHeight;
    }

    private void Update() {
        if (isShrinking) {
            if (!Mathf.Approximately(shrinkRate, 0.0f)) {
                // Example: rate 2 and deltaTime 0.02 add 0.0004 per frame.
                float progress = Mathf.Clamp01(shrinkProgress + Time.deltaTime * shrinkRate * 0.01f);

                // Setting the rate to zero makes onMinimumReached fire only once. In sandbox mode
                // progress stays clamped at 1, and no further SetProgress happens.
                if (!config.sandboxMode && progress >= 1.0f) {
                    shrinkRate = 0.0f;
                    SetProgress(progress);
                    onMinimumReached.Invoke();
                } else if (progress != shrinkProgress) {
                    SetProgress(progress);
                }
            }
        }
    }
}
