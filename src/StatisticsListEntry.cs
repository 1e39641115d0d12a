using TMPro;
using UnityEngine;

/// <summary>
/// One row of the statistics list: position, difficulty and the shown value.
/// </summary>
public class StatisticsListEntry : MonoBehaviour
{
    public TextMeshProUGUI positionLabel;

    public TextMeshProUGUI difficultyLabel;

    public TextMeshProUGUI dataLabel;

    public Color normalColor;

    public Color disabledColor;

    public Color highlightColor;

    private bool isSelected;

    private bool isEnabled = true;

    public void SetData(string position, string difficulty, string data)
    {
        positionLabel.text = position;
        difficultyLabel.text = difficulty;
        dataLabel.text = data;
    }

    public void SetSelected(bool isSelected)
    {
        this.isSelected = isSelected;
        UpdateColor();
    }

    public void SetEnabled(bool enabled)
    {
        this.isEnabled = enabled;
        UpdateColor();
    }

    private void UpdateColor()
    {
        // The current play is highlighted; otherwise lost plays use disabledColor.
        Color color = isSelected ? highlightColor : (isEnabled ? normalColor : disabledColor);
        positionLabel.color = color;
        difficultyLabel.color = color;
        dataLabel.color = color;
    }
}
