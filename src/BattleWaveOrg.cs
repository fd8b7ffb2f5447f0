/*
 * Plays a wave-label announcement by driving two curve tweens, one for the RectTransform and one
 * for its text, against the same label. FirstTimeAnimate runs the start pair, fires the caller's
 * callback, holds for startToEndDelay, runs the end pair, then waits delayAfterEnd. ProcessTween
 * advances each pair one frame at a time.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents;

public class BattleWaveOrg : MonoBehaviour
{
    [Header("Environment Tag Objects")]
    public BattleWaveOrgContainer waveLabel;

    [Header("Start Tweens")]
    public RectTransformTween startTransformSequence;
    public TextMeshProUGUITween startTextSequence;

    [Header("End Tweens")]
    public RectTransformTween endTransformSequence;
    public TextMeshProUGUITween endTextSequence;

    [Header("NextWave Tweens")]
    public RectTransformTween peekingTransformSequence;
    public TextMeshProUGUITween peekingTextSequence;

    public float startToEndDelay = 1f;		//How long should the center of the screen be occupied for?
    public float delayAfterEnd = .5f;		//How long after is text exit, is it ok to start spawning the next monsters?

    public IEnumerator FirstTimeAnimate(System.Action callback)
    {
        // Each pair runs for the longer of its two durations, so neither tween in the pair is cut
        // short.
        float startSequenceDuration = Mathf.Max(startTransformSequence.duration, startTextSequence.duration);
        float endSequenceDuration = Mathf.Max(endTransformSequence.duration, endTextSequence.duration);

        WaitForSeconds pause1 = new WaitForSeconds(startToEndDelay);
        WaitForSeconds pause2 = new WaitForSeconds(delayAfterEnd);

        yield return StartCoroutine(ProcessTween(startTransformSequence, startTextSequence, startSequenceDuration));

        // The callback fires only once the start tween has finished, before the hold; a null
        // callback is skipped.
        if (callback != null)
            callback();

        yield return pause1;
        yield return StartCoroutine(ProcessTween(endTransformSequence, endTextSequence, endSequenceDuration));
        yield return pause2;
    }

    private IEnumerator ProcessTween(ICurveTweenable<RectTransform> transform, ICurveTweenable<TextMeshProUGUI> textMeshPro, float duration)
    {
        WaitForEndOfFrame eof = new WaitForEndOfFrame();

        // Evaluating at time 0 first places the label at its start pose before any frame passes.
        transform.Evaluate(waveLabel.rectTransform, 0f);
        textMeshPro.Evaluate(waveLabel.textLabel, 0f);

        float time = 0;

        while (time < duration)
        {
            transform.Evaluate(waveLabel.rectTransform, time);
            textMeshPro.Evaluate(waveLabel.textLabel, time);
            time += Time.deltaTime;
            yield return eof;
        }

        // The loop's time overshoots by up to one frame. For example, duration 0.5 with 0.2 s
        // frames samples 0, 0.2 and 0.4, then exits at 0.6, so this call lands exactly on 0.5.
        // With a zero duration only the 0 call and this call run.
        transform.Evaluate(waveLabel.rectTransform, duration);
        textMeshPro.Evaluate(waveLabel.textLabel, duration);
    }

    [System.Serializable]
    public class BattleWaveOrgContainer
    {
        public RectTransform rectTransform;
        public TextMeshProUGUI textLabel;
    }
}
