/*
 * Fades a blur material parameter on this object's renderer in and out over time. Initialize must
 * run first to cache the renderer and its material. EnableEffect and DisableEffect each stop any
 * running fade before starting their own coroutine, so the latest call wins. The stored effect
 * value is a fraction that SetEffectValue maps onto a blur size between 0 and 10.
 */
using System.Collections;
using UnityEngine;

namespace GameLogicScripts.GameVisualManagement.Effects
{
    public class BlurEffectController : MonoBehaviour
    {
        private Transform _cachedTransform;
        private Material _material;
        private Renderer _renderer;
        private float _effectValue;

        private Coroutine _enableCoroutine;
        private Coroutine _disableCoroutine;

        private const float MIN_EFFECT_VALUE = 0f;  
        private const float MAX_EFFECT_VALUE = 10f;

        public void Initialize()
        {
            _cachedTransform = transform;
            _renderer = _cachedTransform.GetComponent<Renderer>();
            _material = _renderer.material;
        }

        public void EnableEffect(float effectValue, float adjustTime)
        {
            // Stopping the running fades keeps two coroutines from writing the value at once.
            if (_disableCoroutine != null)
            {
                StopCoroutine(_disableCoroutine);
            }

            if (_enableCoroutine != null)
            {
                StopCoroutine(_enableCoroutine);
            }
            
            _enableCoroutine = StartCoroutine(EnableEffectCoroutine(effectValue, adjustTime));
        }

        public void DisableEffect(float adjustTime)
        {
            if (_enableCoroutine != null)
            {
                StopCoroutine(_enableCoroutine);
            }

            if (_disableCoroutine != null)
            {
                StopCoroutine(_disableCoroutine);
            }
            
            _disableCoroutine = StartCoroutine(DisableEffectCoroutine(adjustTime));
        }

        private void SetEffectValue(float effectValue)
        {
            _effectValue = effectValue; ;
            // Mathf.Lerp clamps its fraction, so 0.5 gives blur size 5 and any value above 1 gives
            // 10.
            _material.SetFloat("_blurSizeXY", Mathf.Lerp(MIN_EFFECT_VALUE, MAX_EFFECT_VALUE, effectValue));
        }
        
        private IEnumerator EnableEffectCoroutine(float effectValue, float adjustTime)
        {
            // The enable fade always restarts from zero and shows the renderer, so enabling while
            // already blurred first drops the blur to zero.
            SetEffectValue(MIN_EFFECT_VALUE);

            _renderer.enabled = true;
            
            var changeTime = 0f;

            // The value grows with elapsed time: with target 0.8 over 2 seconds it is 0.4 at 1
            // second. The final call sets exactly 0.8, and with adjustTime 0 the loop is skipped
            // entirely.
            while (changeTime < adjustTime)
            {
                SetEffectValue(effectValue * (changeTime / adjustTime));

                changeTime += Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }
            
            SetEffectValue(effectValue);

            _enableCoroutine = null;
        }
        
        private IEnumerator DisableEffectCoroutine(float adjustTime)
        {
            var changeTime = adjustTime;

            // Fading out starts from the current value, so a disable that interrupts an enable
            // fades from its partial value. The renderer is hidden only once the value reaches
            // zero.
            var startEffectValue = _effectValue;
            
            while (changeTime > 0)
            {
                SetEffectValue(startEffectValue * (changeTime / adjustTime));
                
                changeTime -= Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }
            
            SetEffectValue(MIN_EFFECT_VALUE);

            _renderer.enabled = false;
            
            _disableCoroutine = null;
        }
    }
}
