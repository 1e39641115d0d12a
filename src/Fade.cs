/*
 * Fades a CanvasGroup's alpha at fadeSpeed per unscaled second, so fades still run while time is
 * paused. Show and Hide switch instantly or fade, and FadeTo deactivates the group's object once
 * alpha reaches 0. Show(float) fades in, holds, then fades out. Both Show overloads and Hide stop
 * earlier fade coroutines first, so two fades do not fight over alpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Fade : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public float fadeSpeed = 1f;

    private void Awake()
    {
        // Replaces any group assigned in the Inspector with the one on this object.
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Hide(bool fade) {
        if (fade) {
            // Activated first so the coroutine can run; FadeTo deactivates it again when alpha
            // reaches 0.
            gameObject.SetActive(true);
            StopAllCoroutines();
            StartCoroutine(FadeTo(0));
        } else {
            canvasGroup.alpha = 0;
            gameObject.SetActive(false);
        }
    }

    public void Show(bool fade) {
        gameObject.SetActive(true);
        if (fade) {
            StopAllCoroutines();
            StartCoroutine(FadeTo(1));
        } else {
            canvasGroup.alpha = 1;
        }
    }

    public IEnumerator FadeOut() {
        canvasGroup.alpha = 1;
        yield return FadeTo(0f);
    }

    public IEnumerator FadeIn() {
        canvasGroup.alpha = 0;
        yield return FadeTo(1f);
    }

    private IEnumerator FadeTo(float target) {
        while (!Mathf.Approximately(canvasGroup.alpha, target)) {
            // With fadeSpeed 1, alpha moves at most 1 per second, so a full fade takes about one
            // second.
            canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, target, fadeSpeed * Time.unscaledDeltaTime);
            yield return null;
        }
        if (canvasGroup.alpha <= 0)
            canvasGroup.gameObject.SetActive(false);
    }

    public IEnumerator FadeInAndOut(float duration) {
        gameObject.SetActive(true);
        yield return FadeIn();
        // The hold uses scaled time, unlike the fades around it.
        yield return new WaitForSeconds(duration);
        yield return FadeOut();
        gameObject.SetActive(false);
        yield return null;
    }

    public void Show(float duration) {
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(FadeInAndOut(duration));
    }
}
