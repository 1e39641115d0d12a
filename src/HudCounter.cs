/*
 * Displays a labelled count such as "3/5" on a HUD element faded by the Fade on the same object,
 * with a strike-through once the count reaches its maximum.
 */
using TMPro;
using UnityEngine;

public class HudCounter : MonoBehaviour {
    private Fade fade;
    public TextMeshProUGUI label;
    public TextMeshProUGUI number;
    public GameObject strikeThrough;

    void Awake() {
        fade = GetComponent<Fade>();
        strikeThrough.SetActive(false);
    }

    public void Hide(bool withFade) {
        fade.Hide(withFade);
    }

    public void Show(float duration) {
        fade.Show(duration);
    }

    public void SetLabel(string text) {
        label.text = text;
    }

    public void SetCount(int count, int max) {
        number.text = string.Format("{0}/{1}", count, max);
        // The strike-through is only turned on here, so a lower count set later leaves it shown.
        if (count >= max)
            strikeThrough.SetActive(true);
    }
}
