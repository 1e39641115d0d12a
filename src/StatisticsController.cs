/*
 * Drives the statistics screen. Display hands over the data service, picks the newest play as the
 * current selection and triggers a refresh. Each refresh, whether from Display, the difficulty
 * dropdown or the data-type selection, goes through UpdateData to one Show method. That method
 * fills the scroll list with up to 100 plays and the graph with up to 10, then selects the current
 * play in both. selectedDifficulty uses -1 for any difficulty, matching the dropdown's extra first
 * option, and list entries are reused across refreshes.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StatisticsController : MonoBehaviour
{
    public GameConfig config;

    public Dropdown difficultyDropdown;

    public StatisticsGraph graph;

    public ScrollRect scrollView;

    public StatisticsListEntry entryPrefab;

    public DifficultySetting[] difficulties;

    public GameObject noDataLabel;

    private List<StatisticsListEntry> entries;

    private DataService dataService;

    private int selectedDifficulty = 0;

    private int selectedDataType; //0=tallest, 1=Smallest, 2=Fastest, 3=Lastplay

    private Play currentPlay;

    /// <summary>
    /// When false, each Show moves the selection to the first listed play, or to the last one in
    /// history mode. When true, the selection chosen in Display is kept.
    /// </summary>
    public bool selectLastPlay = true;

    void Awake()
    {
        selectedDifficulty = config.difficulty;

        difficultyDropdown.ClearOptions();
        List<string> options = new List<string>();
        // Option 0 is "Any", so dropdown index equals difficulty plus one.
        options.Add("Any");
        foreach (DifficultySetting diff in config.difficulties)
        {
            options.Add(diff.description);
        }
        difficultyDropdown.AddOptions(options);
        difficultyDropdown.RefreshShownValue();
        // The listener is added after this line, so setting the starting value here does not
        // trigger a refresh.
        difficultyDropdown.value = selectedDifficulty+1;
        difficultyDropdown.onValueChanged.AddListener(OnDifficultyChanged);
    }

    public void OnDifficultyChanged(int index)
    {
        // Undoes the "Any" offset: index 0 becomes -1, which the data service treats as all
        // difficulties, and index 2 becomes difficulty 1.
        index--;
        selectedDifficulty = index;
        UpdateData();
    }

    public void OnDataSelectionChanged(int index)
    {
        selectedDataType = index;
        UpdateData();
    }

    void UpdateData()
    {
        // Cases 0 to 2 follow the field comment above. Any other value, including 3, shows the
        // history.
        switch (selectedDataType)
        {
            case 0:
                ShowTallest();
                break;
            case 1:
                ShowSmallest();
                break;
            case 2:
                ShowFastest();
                break;
            default:
                ShowHistory();
                break;
        }
    }

    public void Select(Play play)
    {
        currentPlay = play;
        graph.Select(play);
    }

    public void Display(DataService dataService)
    {
        this.dataService = dataService;

        graph.useMetricUnits = config.useMetricUnits;

        // The dropdown listener runs only if this actually changes the value.
        difficultyDropdown.value = config.difficulty + 1;

        // The newest play of any difficulty becomes the starting selection.
        List<Play> plays = dataService.GetHistory(-1, 1);
        if (plays != null && plays.Count > 0)
        {
            currentPlay = plays[0];
        }

        gameObject.SetActive(true);

        UpdateData();
    }

    public void ShowHistory()
    {
        if (dataService == null) return;

        // GetHistory returns newest first. Reversing the list puts the oldest at the top and the
        // newest at the bottom.
        List<Play> plays = dataService.GetHistory(selectedDifficulty, 100);
        plays.Reverse();
        Show(plays);

        List<Play> data = dataService.GetHistory(selectedDifficulty, 10);
        data.Reverse();
        // Bars are scaled against the tallest won play of this difficulty overall, not just the
        // tallest among these ten.
        graph.SetData(data, GetRecordHeight());

        Select(currentPlay);
    }

    public void ShowTallest()
    {
        if (dataService == null) return;

        Show(dataService.GetTallest(selectedDifficulty, 100));

        graph.SetData(dataService.GetTallest(selectedDifficulty, 10), GetRecordHeight());

        Select(currentPlay);
    }

    public void ShowSmallest()
    {
        if (dataService == null) return;

        Show(dataService.GetSmallest(selectedDifficulty, 100));

        graph.SetData(dataService.GetSmallest(selectedDifficulty, 10), GetRecordHeight());

        Select(currentPlay);

    }

    public void ShowFastest()
    {
        if (dataService == null) return;

        Show(dataService.GetFastest(selectedDifficulty, 100));

        // For times, the reference is the slowest of the ten fastest, so the longest bar fills the
        // graph height.
        graph.SetData(dataService.GetFastest(selectedDifficulty, 10), GetTimeReference(), true);

        Select(currentPlay);
    }

    float GetRecordHeight()
    {
        List<Play> plays = dataService.GetTallest(selectedDifficulty, 1);
        if (plays != null && plays.Count > 0)
        {
            return plays[0].Size;
        }
        return 0;
    }

    float GetTimeReference()
    {
        List<Play> plays = dataService.GetFastest(selectedDifficulty, 10);
        if (plays != null && plays.Count > 0)
        {
            // GetFastest sorts ascending, so the last element is the slowest of up to ten. For
            // example, times 30, 42 and 55 give 55.
            return plays[plays.Count-1].Time;
        }
        return 0;
    }

    void Show(List<Play> plays)
    {
        noDataLabel.SetActive(plays == null || plays.Count == 0);

        if (!selectLastPlay && plays != null && plays.Count > 0)
        {
            // In history mode the newest play is last after the reversal. The ranking modes put
            // the best play first.
            currentPlay = (selectedDataType == 3 ? plays[plays.Count - 1] : plays[0]);
        }

        if (entries == null)
        {
            entries = new List<StatisticsListEntry>();
        }

        // Entries are placed by hand, one prefab height apart, starting at the top of the content.
        Vector2 entrySize = entryPrefab.GetComponent<RectTransform>().sizeDelta;
        Vector2 posY = new Vector2(0, 0);

        // Content height is the entry count times the entry height. For example, 25 entries of 40
        // units give 1000.
        scrollView.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, plays.Count * entrySize.y);
        scrollView.content.hierarchyCapacity = plays.Count;

        // Every pooled entry is hidden first, and only the first plays.Count entries are shown
        // again, so leftovers from a longer list stay hidden.
        foreach (StatisticsListEntry entry in entries)
        {
            entry.gameObject.SetActive(false);
        }

        int selectedIndex = 0;

        for (int i = 0; i < plays.Count; i++)
        {
            Play play = plays[i];

            StatisticsListEntry entry;
            if (i < entries.Count)
            {
                entry = entries[i];
                entry.gameObject.SetActive(true);
            }
            else
            {
                // A new entry is created only when this list is longer than any list shown before.
                entry = GameObject.Instantiate(entryPrefab, transform.position, Quaternion.identity, scrollView.content);
                entries.Add(entry);
            }

            entry.SetSelected(play.Id == currentPlay.Id);
            if (play.Id == currentPlay.Id)
            {
                selectedIndex = i;
            }

            // History shows each play's Id, while the rankings show a 1-based rank.
            int position = (selectedDataType == 3) ? play.Id : (i + 1);

            bool isFastes = selectedDataType == 2;

            string data = isFastes ? TimeHelper.ToString(play.Time) : (config.useMetricUnits ? RulerHelper.ToMetric(play.Size, true) : RulerHelper.ToImperial(play.Size, true));
            // The play's stored difficulty is used as an index into this component's difficulties
            // array.
            entry.SetData(position + ".", difficulties[play.Difficulty].description, data);
            // Lost plays are shown in the disabled style.
            entry.SetEnabled(play.Won);

            entry.GetComponent<RectTransform>().anchoredPosition = posY;
            posY.y -= entrySize.y;
        }

        ScrollToIndex(selectedIndex);
    }

    void ScrollToIndex(int index)
    {
        float entryHeight = entryPrefab.GetComponent<RectTransform>().sizeDelta.y;
        float contentSize = scrollView.content.sizeDelta.y;
        float viewportHeight = scrollView.viewport.rect.height;

        // Normalized position 1 is the top, so the target is the content left below a viewport
        // centered on the entry, divided by the scrollable range. For example, with entry height
        // 40, index 10, content 1000 and viewport 300: 420 gives 1000 - 570 = 430, and 430 / 700
        // is about 0.61.
        float entryY = index * entryHeight + entryHeight*0.5F;
        float remainingSize = contentSize - (entryY + viewportHeight*0.5F);
        float normalizedRemainingSize = remainingSize / (contentSize - viewportHeight);

        // Clamping keeps entries near either end from scrolling past the content.
        scrollView.verticalNormalizedPosition = Mathf.Clamp01(normalizedRemainingSize);
    }

    public void ClearStatistics()
    {
        // Empties the stored plays. The list and graph on screen are not refreshed here.
        dataService.Clear();
    }
}
