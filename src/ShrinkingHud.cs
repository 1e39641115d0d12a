/*
 * Draws a vertical ruler of tick markers on a canvas and shows a size readout, redrawing both when
 * a shrink event or a unit change arrives. Awake reads the canvas reference height and hides the
 * HUD, then Start builds the markers, subscribes to those events, calls Setup and
 * updateUnitOfMeasure, and starts a delayed fade-in. Setup, onShrink and updateUnitOfMeasure all
 * end in UpdatePositions. It sets tick spacing from startDistance times the current scale, hides
 * ticks outside the canvas height, places the warning marker and rewrites the size text.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShrinkingHud : MonoBehaviour
{
    public RectTransform root;
    public RectTransform markerPrefab;
    RectTransform[] markers;
    public RectTransform display;
    public RectTransform warningMarker;
    public Text displayText;
    public float startDistance = 50f;
    float startSize;
    float endSize;
    float scale = 1f;
    float startOffset;
    float referenceHeight;
    float displayOffset;
    public float fadeInAfter = 10;
    public float fadeSpeed = 0.5f;
    CanvasGroup canvasGroup;
    public UnitOfMeasure unitOfMeasure;
    RulerHelper ruler = new RulerHelper();

    void Awake()
    {
        // Marker positions are later compared against this height, so the component must sit on
        // the object that holds the CanvasScaler.
        referenceHeight = GetComponent<CanvasScaler>().referenceResolution.y;
        canvasGroup = root.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
    }

    void Start()
    {
        var cfg = FindObjectOfType<ConfigController>();
        var config = cfg.config;
        // There is one marker per ruler unit. For example, a startHeight of 180 gives 200 markers,
        // with the float cast truncated, and sandbox mode always gives 230.
        var maxMarkers = config.sandboxMode ? 230 : (int)config.GetDifficulty().startHeight + 20;
        markers = new RectTransform[maxMarkers];
        // Reserves room in the hierarchy for all the markers that are instantiated next.
        root.hierarchyCapacity = maxMarkers;
        for (var i = 0; i < maxMarkers; i++)
        {
            markers[i] = Instantiate(markerPrefab, root);
        }
        var shrinking = FindObjectOfType<Shrinking>();
        shrinking.onShrink.AddListener(onShrink);
        ruler.windowHeight = referenceHeight;
        ruler.cm = startDistance;
        // Setup has to run before updateUnitOfMeasure, which calls UpdatePositions and so needs
        // startSize and the ruler offset in place.
        Setup(config.GetDifficulty().startHeight, config.GetDifficulty().endHeight, 1f);
        updateUnitOfMeasure(config.useMetricUnits);
        cfg.onMeasurementChanged.AddListener(updateUnitOfMeasure);
        StartCoroutine(FadeIn());
    }

    public void Setup(float startSize, float endSize, float scale)
    {
        this.startSize = startSize;
        this.endSize = endSize;
        this.scale = scale;
        ruler.cm = startDistance * scale;
        // The display's local y is turned into ruler units. With startDistance 50, a y of 100 and
        // startSize 180, offset is 2 and posY is -(178)*50 = -8900.
        var offset = display.localPosition.y / startDistance;
        ruler.posY = -(startSize - offset) * startDistance;
        UpdateWarningMarker();
        UpdatePositions();
    }

    private IEnumerator FadeIn()
    {
        yield return new WaitForSeconds(fadeInAfter);
        // Mathf.Min caps alpha at exactly 1, so the Approximately check ends the loop. Unscaled
        // time keeps the fade going whatever Time.timeScale is.
        while (!Mathf.Approximately(canvasGroup.alpha, 1f))
        {
            canvasGroup.alpha = Mathf.Min(canvasGroup.alpha + Time.unscaledDeltaTime * fadeSpeed, 1f);
            yield return null;
        }
    }

    /// <summary>
    /// Metric labels every 5th tick below 20 and every interval-th tick after that. Imperial labels
    /// ticks 0 to 12 every 3rd in inches, then every interval-th in whole feet, so tick 24 reads
    /// 2'. Labelled ticks are 50 wide and the others 30.
    /// </summary>
    void ShowValuesForMarkers(int interval, bool isMetric)
    {
        var text = string.Empty;
        var labelInterval = interval;
        for (int i = 0; i < markers.Length; i++)
        {
            bool show = false;
            if (isMetric)
            {
                if (i < 20)
                {
                    labelInterval = 5;
                }
                else
                {
                    labelInterval = interval;
                }
                text = i + " cm";
            }
            else
            {
                if (i > 12)
                {
                    text = (i / 12) + "'";
                    labelInterval = interval;
                }
                else
                {
                    labelInterval = 3;
                    text = i + "\"";
                }
            }
            show = i % labelInterval == 0;
            var markerText = markers[i].GetComponent<ShrinkingHudMarker>();
            if (show)
            {
                markerText.Text = text;
            }
            markerText.ShowText(show);
            markers[i].SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, show ? 50 : 30);
        }
    }

    void UpdatePositions()
    {
        ruler.cm = startDistance * scale;
        // A margin of 10 on each side keeps ticks just past the edges active.
        var min = -10;
        var max = referenceHeight + 10;
        for (var i = 0; i < markers.Length; i++)
        {
            var pos = ruler.CmToScreen(i);
            if (pos < min || pos > max)
            {
                if (markers[i].gameObject.activeSelf)
                {
                    markers[i].gameObject.SetActive(false);
                }
                continue;
            }
            else if (markers[i].gameObject.activeSelf == false)
            {
                markers[i].gameObject.SetActive(true);
            }
            markers[i].localPosition = new Vector2(0, pos);
        }

        if (warningMarker.gameObject.activeSelf)
        {
            warningMarker.localPosition = new Vector2(0, ruler.CmToScreen(0));
            // Height follows scale here because UpdateWarningMarker sizes the marker from endSize
            // alone.
            warningMarker.localScale = new Vector3(1f, scale, 0);
        }

        string sizeText;
        // For example, startSize 180 with scale 2 shows 90. The imperial flag is true below one
        // foot, which is 30.48 cm.
        float shownSize = startSize / scale;
        if (unitOfMeasure == UnitOfMeasure.Imperial)
        {
            sizeText = RulerHelper.ToImperial(shownSize, shownSize < 12 * 2.54f);
        }
        else
        {
            sizeText = RulerHelper.ToMetric(shownSize, true);
        }
        displayText.text = sizeText;
    }

    void onShrink(float progress, float scale)
    {
        // The event's scale is inverted. A value of 0.5 gives scale 2, which doubles tick spacing
        // and halves the shown size.
        this.scale = 1f / scale;
        UpdatePositions();
    }

    void updateUnitOfMeasure(bool useMetric)
    {
        UpdateWarningMarker();
        ruler.isImperial = !useMetric;
        // The label interval is 10 for metric and 12 for imperial, and updateUnitOfMeasure
        // finishes by redrawing through UpdatePositions.
        ShowValuesForMarkers(useMetric ? 10 : 12, useMetric);
        if (useMetric)
        {
            unitOfMeasure = UnitOfMeasure.Metric;
        }
        else
        {
            unitOfMeasure = UnitOfMeasure.Imperial;
        }
        UpdatePositions();
    }

    void UpdateWarningMarker()
    {
        if (warningMarker.gameObject.activeSelf == false)
        {
            return;
        }
        warningMarker.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, endSize * startDistance);
    }

    /// <summary>
    /// While the marker is hidden, its size and position are skipped. Once shown, it keeps the old
    /// values until the next Setup, unit change or shrink event.
    /// </summary>
    public void ShowWarningMarker(bool show)
    {
        warningMarker.gameObject.SetActive(show);
    }
}
