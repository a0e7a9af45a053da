using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public static class HelpFade
{
    /// <summary>
    /// Changes the image colour to color over duration seconds.
    /// </summary>
    public static IEnumerator FadeImage(Image image, float duration, Color color)
    {
        Color startColor = image.color;

        for (float time = 0; time < duration; time += Time.deltaTime)
        {
            image.color = Color.Lerp(startColor, color, time / duration);
            yield return null;
        }

        image.color = color;
    }

    /// <summary>
    /// After delay seconds a panel that fades in is activated, then its alpha goes to alpha over
    /// duration seconds. Raycasts are blocked only by a visible panel, and a panel faded out is
    /// deactivated.
    /// </summary>
    public static IEnumerator FadeCanvasGroup(CanvasGroup group, float duration, float alpha, float delay)
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);

        if (alpha > 0)
            group.gameObject.SetActive(true);

        float startAlpha = group.alpha;

        for (float time = 0; time < duration; time += Time.deltaTime)
        {
            group.alpha = Mathf.Lerp(startAlpha, alpha, time / duration);
            yield return null;
        }

        group.alpha = alpha;
        group.blocksRaycasts = alpha > 0;

        if (alpha <= 0)
            group.gameObject.SetActive(false);
    }
}
