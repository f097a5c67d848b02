/*
 * Shows a text over the screen by making it invisible and running one coroutine. The coroutine
 * fades alpha from 0 to 1 over fadeInTime, waits showTime, fades back to 0, then destroys the
 * panel. Each fade lerps by elapsed over time once per frame and ends by setting the target
 * exactly.
 */
using System.Collections;
using CoreScripts.DisplayManagement.UiManagement.UiBaseControllers;
using UnityEngine;

namespace GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts
{
    /// <summary>
    /// A text over the whole screen that fades in, holds and fades out, then goes away.
    /// </summary>
    public class FullScreenTextController : UiBasePanelView
    {
        [SerializeField] private UILabel _textLabel;

        public void ShowText(string text, float fadeInTime, float showTime, float fadeOutTime)
        {
            _textLabel.text = text;
            _textLabel.alpha = 0f;
            StartCoroutine(ShowTextCoroutine(fadeInTime, showTime, fadeOutTime));
        }

        private IEnumerator ShowTextCoroutine(float fadeInTime, float showTime, float fadeOutTime)
        {
            yield return FadeCoroutine(0f, 1f, fadeInTime);
            yield return new WaitForSeconds(showTime);
            yield return FadeCoroutine(1f, 0f, fadeOutTime);
            ManualDestroy();
        }

        private IEnumerator FadeCoroutine(float from, float to, float time)
        {
            // A time of 0 or less skips the loop, so alpha jumps to its target with no division by
            // zero. Example: time 0.5 and elapsed 0.25 give alpha 0.5 on fade in.
            for (float elapsed = 0f; elapsed < time; elapsed += Time.deltaTime)
            {
                _textLabel.alpha = Mathf.Lerp(from, to, elapsed / time);
                yield return null;
            }

            _textLabel.alpha = to;
        }
    }
}
