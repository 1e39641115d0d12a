/*
 * Draws a list of plays as vertical bars, reusing bar objects across calls. Select searches the
 * list that SetData stored, so SetData has to run first. Each bar's height is its value scaled so
 * that the reference value spans the container height. Hovering a bar highlights it, and leaving
 * the graph moves the highlight back to the selected play.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class StatisticsGraph : MonoBehaviour, IPointerExitHandler
{
    public RectTransform graphContainer;

    public TextMeshProUGUI maxLabel;
    
    public bool useMetricUnits = true;

    public StatisticsGraphBar barPrefab;

    private List<StatisticsGraphBar> bars;

    private List<Play> plays;

    int highlightedBarIndex = 0;

    /// <summary>
    /// Kept so that OnPointerExit can restore the highlight after hovering.
    /// </summary>
    private Play selectedPlay;

    public void SetData(List<Play> plays, float referenceHeight, bool showTime = false)
    {
        this.plays = plays;

        float height = graphContainer.rect.height;

        if (showTime)
        {
            maxLabel.text = TimeHelper.ToString(referenceHeight);
        }
        else
        {
            maxLabel.text = (useMetricUnits ? RulerHelper.ToMetric(referenceHeight) : RulerHelper.ToImperial(referenceHeight));
        }

        // Pixels per unit. For example, a 200-high container with reference 4 gives 50, so a play
        // of size 3 gets a 150-high bar.
        float vOffset = height / referenceHeight;

        if (bars == null)
        {
            bars = new List<StatisticsGraphBar>();
        }
        else
        {
            // Reused bars may now show other plays, so their old highlight is cleared.
            RemoveHightlight();
        }

        foreach (StatisticsGraphBar bar in bars)
        {
            bar.gameObject.SetActive(false);
        }

        for (int i = 0; i < plays.Count; i++)
        {
            StatisticsGraphBar bar;
            if (i < bars.Count)
            {
                bar = bars[i];
            }
            else
            {
                bar = GameObject.Instantiate(barPrefab, transform.position, Quaternion.identity, graphContainer);

                // Copying i lets each closure capture its own index instead of the shared loop
                // variable.
                int index = i;
                bar.onPointerEnter.AddListener( () => {
                    Highlight(index);
                });
                bar.onPointerExit.AddListener(() => {
                    Highlight(index);
                });
                bars.Add(bar);
            }

            // The same scale applies to time or size, depending on which one is being graphed.
            float offset = showTime ? vOffset * plays[i].Time : vOffset * plays[i].Size;
            bar.SetValue(offset);

            if (showTime)
            {
                bar.label.text = TimeHelper.ToString(plays[i].Time);
            }
            else
            {
                bar.label.text = (useMetricUnits ? RulerHelper.ToMetric(plays[i].Size, true) : RulerHelper.ToImperial(plays[i].Size, true));
            }
            // The enabled state decides the bar's color on its next SetSelected call.
            bar.SetEnabled(plays[i].Won);
            bar.gameObject.SetActive(true);
        }
    }

    public void Highlight(int index)
    {
        // Indices outside the current bars are ignored.
        if (index < 0 || index >= bars.Count)
        {
            return;
        }

        RemoveHightlight();
        bars[index].SetSelected(true);

        highlightedBarIndex = index;
    }

    private void RemoveHightlight()
    {
        foreach (StatisticsGraphBar bar in bars)
        {
            bar.SetSelected(false);
        }
    }

    public void Select(Play play)
    {
        selectedPlay = play;
        // If the play is not among the graphed plays, no bar is highlighted by this call.
        for (int i = 0; i < plays.Count; i++)
        {
            if (plays[i].Id == play.Id)
            {
                Highlight(i);
                break;
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        RemoveHightlight();
        // Clearing first and then selecting again puts the highlight back on the selected play's
        // bar.
        Select(selectedPlay);
    }
}
