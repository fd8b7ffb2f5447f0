/*
 * Shows a battle environment tag as an icon plus a localized label and animates both together.
 * SetTag fills the two UI elements from one tag string. FirstTimeAnimate and AnimatePeek are
 * coroutines that each drive an image tween and a text tween in step through ProcessTween, call
 * the caller's callback at a set point and end with a fixed wait.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle;

public class BattleEnvironmentTagOrg : MonoBehaviour
{
    #region EnvironmentTagContainer class 
    /// <summary>
    /// Holds the icon and label that SetTag fills and that every tween step writes to.
    /// </summary>
    [System.Serializable]
    public class EnvironmentTagContainer
    {
        public Image image;
        public TextMeshProUGUI label;
    }
    #endregion

    [Header("Environment Tag Objects")]
    public EnvironmentTagContainer environmentTag;

    [Header("Start Tweens")]
    [SerializeField]
    private ImageTween startImageSequence;
    [SerializeField]
    private TextMeshProUGUITween startTextSequence;

    [Header("End Tweens")]
    [SerializeField]
    private ImageTween endImageSequence;
    [SerializeField]
    private TextMeshProUGUITween endTextSequence;

    [Header("Peek Tweens")]
    [SerializeField]
    private ImageTween peekingImageSequence;
    [SerializeField]
    private TextMeshProUGUITween peekingTextSequence;

    [SerializeField]
    private float startToEndDelay = 1.0f;

    [SerializeField]
    private float delayAfterEnd = 0.5f;

    [SerializeField]
    private float delayAfterPeeking = 0.2f;


    #region PUBLIC METHODS
    /// <summary>
    /// Both lookups come from the same tag: for a tag of "fire" the label uses key "kLang_Tag.fire"
    /// and the sprite is the icon named "icon_element_fire".
    /// </summary>
    public void SetTag(MonocleAssetsManagementService assetsManagementService, string tag)
    {
        environmentTag.label.text = LocalizationManager.GetInstance().GetString("kLang_Tag." + tag);
        environmentTag.image.sprite = assetsManagementService.GetIcon(string.Concat("icon_element_", tag));
    }

    /// <summary>
    /// Runs the animation for the appearing tag for the first time.
    /// </summary>
    public IEnumerator FirstTimeAnimate(System.Action callback)
    {
        // Each phase lasts as long as the longer of its two tweens, so an image tween of 0.4s with
        // a text tween of 0.6s runs both for 0.6s.
        float startSequenceDuration = Mathf.Max(startImageSequence.duration, startTextSequence.duration);
        float endSequenceDuration = Mathf.Max(endImageSequence.duration, endTextSequence.duration);

        // Only this path turns the image and label on; AnimatePeek leaves their enabled state as
        // it finds it.
        environmentTag.image.enabled = true;
        environmentTag.label.enabled = true;
        yield return StartCoroutine(ProcessTween(startImageSequence, startTextSequence, startSequenceDuration));

        // The callback runs once the start tweens have reached their end values, before the hold
        // delay and the end tweens.
        callback();

        yield return new WaitForSeconds(startToEndDelay);

        yield return StartCoroutine(ProcessTween(endImageSequence, endTextSequence, endSequenceDuration));

        yield return new WaitForSeconds(delayAfterEnd);
    }

    /// <summary>
    /// Runs the peek animation for the tag.
    /// </summary>
    public IEnumerator AnimatePeek(System.Action callback)
    {
        float peekingSequenceDuration = Mathf.Max(peekingImageSequence.duration, peekingTextSequence.duration);

        // Unlike FirstTimeAnimate, the callback fires before any tween runs.
        callback();
        // Yielding the enumerator directly runs ProcessTween as a nested step of this coroutine.
        yield return ProcessTween(peekingImageSequence, peekingTextSequence, peekingSequenceDuration);
        yield return new WaitForSeconds(delayAfterPeeking);
    }
    #endregion

    #region PRIVATE METHODS

    private void UnassignedElementSprites(string element)
    {
        Debug.LogErrorFormat("[{0}] Element {1} was not assigned.", this.GetType().Name, element);
    }

    private IEnumerator ProcessTween(ICurveTweenable<Image> image, ICurveTweenable<TextMeshProUGUI> textMeshPro, float duration)
    {
        WaitForEndOfFrame eof = new WaitForEndOfFrame();

        //make sure the values are 0 at the beginning
        image.Evaluate(environmentTag.image, 0.0f);
        textMeshPro.Evaluate(environmentTag.label, 0.0f);

        float time = 0.0f;
        // Time advances by the frame delta after each sample, so the last sample in the loop
        // usually falls short of duration, which the final evaluation below corrects; with a zero
        // duration the loop is skipped.
        while (time < duration)
        {
            image.Evaluate(environmentTag.image, time);
            textMeshPro.Evaluate(environmentTag.label, time);
            time += Time.deltaTime;

            yield return eof;
        }

        //make sure the values end at the full duration
        image.Evaluate(environmentTag.image, duration);
        textMeshPro.Evaluate(environmentTag.label, duration);
    }
    #endregion
}
