/*
 * Lets the ruler HUD set a marker's label text and show or hide that label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShrinkingHudMarker : MonoBehaviour
{
    [SerializeField]
    Text marking;

    public string Text
    {
        set
        {
            marking.text = value;
        }
    }

    public void ShowText(bool show)
    {
        marking.gameObject.SetActive(show);
    }
}
