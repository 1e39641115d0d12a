/*
 * Binds the sandbox panel's sliders, toggles and dropdowns to the Shrinking component and the
 * config. Start copies current values into the controls and then subscribes listeners that push
 * changes back. Heights are handled in slider units and multiplied by 0.01 when passed to
 * Shrinking, and the min height slider works on a square-root scale. The direction of progress
 * comes from progressMode through reverseProgress and UpdateShrinkRate; in Loop mode, OnShrink
 * flips the direction when progress reaches either end.
 */
using AudioBuilder;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SandboxController : MonoBehaviour
{
    public GameConfig config;

    private Shrinking shrinking;
    private ShrinkingHud shrinkingHud;
    private CharacterController characterController;
    private Rigidbody characterRigidbody;

    public Slider scaleSlider;
    public Slider maxHeightSlider;
    public Slider minHeightSlider;
    public Slider shrinkSpeedSlider;
    public TextMeshProUGUI scaleSliderLabel;
    public TextMeshProUGUI maxHeightSliderLabel;
    public TextMeshProUGUI minHeightSliderLabel;
    public TextMeshProUGUI shrinkSpeedSliderLabel;

    public Toggle metricToggle;
    public Toggle imperialToggle;
    public Slider bgmVolumeSlider;
    public Slider sfxVolumeSlider;
    public Slider mouseSensitivitySlider;
    public RawImage warningMarker;
    public Color sandboxWarningMarkerColor;
    
    public AnimationCurve[] curves;
    public Sprite[] curveSprites;
    public Image curveImage;
    public Toggle[] curveToggles;
    public Dropdown curveDropdown;
    public Dropdown modeDropdown;

    private ConfigController configController;
    /// <summary>
    /// When true, UpdateShrinkRate uses a negative rate; the speed slider always holds the
    /// magnitude.
    /// </summary>
    private bool reverseProgress = false;
    public ProgressMode progressMode = ProgressMode.Normal;

    //set up shrinking sliders (max and min size, and shrink speed)
    void Start()
    {
        shrinking = FindObjectOfType<Shrinking>();
        shrinkingHud = FindObjectOfType<ShrinkingHud>();

        if (config.sandboxMode)
        {
            warningMarker.color = sandboxWarningMarkerColor;
        }

        //set up measurement toggles
        metricToggle.isOn = config.useMetricUnits;
        imperialToggle.isOn = !config.useMetricUnits;

        characterController = shrinking.GetComponent<CharacterController>();
        characterRigidbody = characterController.GetComponent<Rigidbody>();
        scaleSlider.value = shrinking.GetProgress();

        maxHeightSlider.value = config.GetDifficulty().startHeight;

        // Bounds set in the inspector become square roots, so the slider moves in root space and
        // GetMinHeightValue squares the value back. For example, bounds 1..100 become 1..10, and a
        // slider at 3 means 9.
        minHeightSlider.minValue = Mathf.Sqrt(minHeightSlider.minValue);
        minHeightSlider.maxValue = Mathf.Sqrt(minHeightSlider.maxValue);
        minHeightSlider.value = Mathf.Sqrt(config.GetDifficulty().endHeight);

        shrinkSpeedSlider.value = shrinking.shrinkRate;

        // Every value above is set before these listeners are added, so those assignments call
        // none of the handlers.
        scaleSlider.onValueChanged.AddListener(OnScaleChange);
        maxHeightSlider.onValueChanged.AddListener(OnMaxHeightChange);
        minHeightSlider.onValueChanged.AddListener(OnMinHeightChange);
        shrinkSpeedSlider.onValueChanged.AddListener(OnShrinkSpeedChange);

        configController = FindObjectOfType<ConfigController>();
        configController.onMeasurementChanged.AddListener(OnMeasurementsChanged);

        UpdateAllLabels();

        if (bgmVolumeSlider)
        {
            bgmVolumeSlider.value = config.bgmVolume;
            bgmVolumeSlider.onValueChanged.AddListener(configController.SetBgmVolume);
        }

        if (sfxVolumeSlider)
        {
            sfxVolumeSlider.value = config.sfxVolume;
            sfxVolumeSlider.onValueChanged.AddListener(configController.SetSfxVolume);
        }

        if (mouseSensitivitySlider)
        {
            mouseSensitivitySlider.value = config.mouseSensitivity;
            mouseSensitivitySlider.onValueChanged.AddListener(configController.SetMouseSensitivity);
        }

        // The dropdown value is set before its listener is added, so SetCurve is called directly
        // to apply the difficulty's curve.
        curveDropdown.value = config.GetDifficulty().shrinkingCurve;
        SetCurve(config.GetDifficulty().shrinkingCurve);
        curveDropdown.onValueChanged.AddListener(SetCurve);

        modeDropdown.onValueChanged.AddListener(SetProgressMode);

        shrinking.onShrink.AddListener(OnShrink);
    }

    private void OnEnable()
    {
        // shrinking is null until Start has run, so the first enable skips this.
        if (shrinking)
        {
            scaleSlider.value = shrinking.GetProgress();
        }
    }

    private void OnShrink(float progress, float scale)
    {
        // Only Loop mode reverses at the ends: a positive rate reaching progress 1 turns negative,
        // and a negative rate reaching 0 turns positive.
        if (progressMode != ProgressMode.Loop)
        {
            return;
        }

        if (shrinking.shrinkRate > 0 && Mathf.Approximately(progress, 1f))
        {
            reverseProgress = true;
            UpdateShrinkRate();
        }
        else if (shrinking.shrinkRate < 0 && Mathf.Approximately(progress, 0f))
        {
            reverseProgress = false;
            UpdateShrinkRate();
        }
    }

    public void SetProgressMode(int index)
    {
        // Dropdown index 1 selects Reverse and 2 selects Loop; 0 or any other index falls back to
        // Normal.
        switch (index)
        {
            case 1:
                progressMode = ProgressMode.Reverse;
                break;

            case 2:
                progressMode = ProgressMode.Loop;
                break;

            case 0:
            default:
                progressMode = ProgressMode.Normal;
                break;
        }


        if (progressMode != ProgressMode.Loop)
        {
            reverseProgress = progressMode == ProgressMode.Reverse;
            UpdateShrinkRate();
        }
        else
        {
            // Entering Loop keeps the current direction unless progress already sits at an end, in
            // which case OnShrink flips it at once.
            OnShrink(shrinking.GetProgress(), 1f);
        }
    }

    public void SetProgress(float progress)
    {
        shrinking.SetProgress(progress);
        // Setting the slider fires OnScaleChange, which applies the same progress again and
        // refreshes the label.
        scaleSlider.value = progress;
    }

    //on scale change, update scale of player
    private void OnScaleChange(float progress)
    {
        shrinking.SetProgress(progress);
        UpdateScaleLabel();
    }

    private void UpdateScaleLabel()
    {
        scaleSliderLabel.text = "Shrinking Progress: " + Mathf.RoundToInt(scaleSlider.value * 100f) + " %";
    }

    //when max height is changed, update start height
    private void OnMaxHeightChange(float maxHeight)
    {
        //from centimeter to meters
        shrinking.SetStartHeight(maxHeight * 0.01f);

        //update scale
        shrinking.SetProgress(shrinking.GetProgress());

        // adjust ruler hud
        shrinkingHud.Setup(maxHeight, GetMinHeightValue(), 1f / shrinking.GetRelativeScale());

        UpdateMaxHeightLabel();
    }

    private void UpdateMaxHeightLabel()
    {
        float height = maxHeightSlider.value;
        string maxHeightText = config.useMetricUnits 
            ? RulerHelper.ToMetric(height) 
            : RulerHelper.ToImperial(height);

        maxHeightSliderLabel.text = "Max Height: " + maxHeightText;
    }

    private float GetMinHeightValue()
    {
        float value = minHeightSlider.value;
        // Squares the root-scale slider to get the height back in slider units.
        return value * value;
    }

    //when min height is changed, update end height
    private void OnMinHeightChange(float minHeight)
    {
        // Uses the squared value rather than the root-scale argument. A slider at 3 sets an end
        // height of 9 × 0.01 = 0.09 and passes 9 to the ruler HUD. Reapplying the current progress
        // afterwards recomputes the scale for the new range.
        float minHeightValue = GetMinHeightValue();
        //from centimeter to meters
        shrinking.SetEndHeight(minHeightValue * 0.01f);

        //update scale
        shrinking.SetProgress(shrinking.GetProgress());

        // adjust ruler hud
        shrinkingHud.Setup(maxHeightSlider.value, minHeightValue, 1f / shrinking.GetRelativeScale());

        UpdateMinHeightLabel();
    }

    private void UpdateMinHeightLabel()
    {
        float height = GetMinHeightValue();
        string minHeightText = config.useMetricUnits 
            ? RulerHelper.ToMetric(height, height < 1f) 
            : RulerHelper.ToImperial(height, height < RulerHelper.INCH_IN_CM);

        minHeightSliderLabel.text = "Min Height: " + minHeightText;
    }

    //on shrink speed change, adapt Slider label and change shrink rate
    private void OnShrinkSpeedChange(float shrinkSpeed)
    {
        UpdateShrinkRate();
        UpdateShrinkSpeedLabel();
    }

    /// <summary>
    /// A slider value of 0.5 gives a rate of 0.5 normally and -0.5 when reverseProgress is set.
    /// </summary>
    private void UpdateShrinkRate()
    {
        // positive progress and normal mode =  positive shrink rate
        // positive shrink rate = grow
        // sliding in the shrink speed slider adapts the direction
        shrinking.shrinkRate = (reverseProgress ? -1 : 1) * shrinkSpeedSlider.value;
    }

    private void UpdateShrinkSpeedLabel()
    {
        float shrinkSpeed = shrinkSpeedSlider.value;
        // The 0.00 format always shows two decimals, so 0.5 reads "Speed: 0.50% per second".
        shrinkSpeedSliderLabel.text = string.Format("Speed: {0:0.00}% per second", shrinkSpeed);
    }

    private void OnMeasurementsChanged(bool useMetric)
    {
        // The label methods read config.useMetricUnits rather than the passed flag.
        UpdateScaleLabel();
        UpdateMinHeightLabel();
        UpdateMaxHeightLabel();
        UpdateShrinkSpeedLabel();
    }

    private void UpdateAllLabels()
    {
        UpdateScaleLabel();
        UpdateMinHeightLabel();
        UpdateMaxHeightLabel();
        UpdateShrinkSpeedLabel();
    }

    public void SetCurve(int curveIndex)
    {
        // One index selects both the curve from config.shrinkingCurves and the preview from
        // curveSprites, so the two arrays must be ordered alike.
        shrinking.SetCurve(config.shrinkingCurves[curveIndex]);
        curveImage.sprite = curveSprites[curveIndex];
    }

    public enum ProgressMode
    {
        Normal, // progress = 0 -> grow;  progress = 1 -> shrink
        Reverse, // revers to normal mode
        Loop // progress 0 -> 1 -> 0 -> ...
    }
}
