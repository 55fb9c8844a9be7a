using System.Collections;
using UnityEngine;

/// <summary>
/// The launch mini-game's ready button: Open shows it (fading in) after a delay, Close hides it.
/// Its click is wired to the mini-game in the prefab.
/// </summary>
public class ReadyButton : MonoBehaviour
{
    private const float k_FadeTime = 0.25f;

    private Coroutine mShow;

    public void Open(float delay)
    {
        gameObject.SetActive(true);

        CanvasGroup group = GetComponent<CanvasGroup>();
        if (group != null)
            group.alpha = 0f;

        if (mShow != null)
            StopCoroutine(mShow);
        mShow = StartCoroutine(Show(delay, group));
    }

    public void Close()
    {
        if (mShow != null)
        {
            StopCoroutine(mShow);
            mShow = null;
        }
        gameObject.SetActive(false);
    }

    private IEnumerator Show(float delay, CanvasGroup group)
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);

        float time = 0f;
        while (group != null && time < k_FadeTime)
        {
            time += Time.deltaTime;
            group.alpha = Mathf.Clamp01(time / k_FadeTime);
            yield return null;
        }
        if (group != null)
            group.alpha = 1f;

        mShow = null;
    }
}
