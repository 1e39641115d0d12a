/*
 * Represents one graph bar. Its label is visible only while it is selected. The bar's image takes
 * the highlight color when selected, and otherwise the normal or disabled color depending on the
 * enabled flag. Pointer enter and exit are forwarded to UnityEvents so the graph can respond with
 * the bar's index.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class StatisticsGraphBar : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public TextMeshProUGUI label;

    public Color normalColor;

    public Color disabledColor;

    public Color highlightColor;

    public Image barImage;

    public UnityEvent onPointerEnter;

    public UnityEvent onPointerExit;

    private bool isEnabled = true;

    void Awake()
    {
        // The label always uses the highlight color, and SetSelected only toggles its visibility.
        label.color = highlightColor;
        SetSelected(false);

        // Events not set in the inspector are created here, so the graph can add listeners right
        // after it instantiates the bar.
        if (onPointerEnter == null)
        {
            onPointerEnter = new UnityEvent();
        }
        if (onPointerExit == null)
        {
            onPointerExit = new UnityEvent();
        }
    }

    public void SetSelected(bool isSelected)
    {
        if (isSelected)
        {
            barImage.color = highlightColor;
        }
        else
        {
            barImage.color = isEnabled ? normalColor : disabledColor;
        }
        label.gameObject.SetActive(isSelected);
    }

    public void SetEnabled(bool enabled)
    {
        // The current color is not changed here, and the new state appears at the next SetSelected
        // call.
        this.isEnabled = enabled;
    }

    public void SetValue(float value)
    {
        // The value is the pixel height the graph computed from its scale.
        this.barImage.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, value);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        this.onPointerEnter.Invoke();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.onPointerExit.Invoke();
    }
}
