/*
 * A pointer-driven UI button with three trigger modes, press feedback by shrinking and tinting,
 * and an interactable switch. OnClick fires on release over the button and OnDown fires on press.
 * OnRepeat fires after a hold of _firstActionDelay, then every _repeatActionRate while held over
 * the button, and once more on release over it. _pointerDown and _pointerEnter track the press and
 * whether the pointer is over the button, and the handlers and timer callbacks check them. A press
 * on a non-interactable button runs _noInteractableAction instead.
 */
using DG.Tweening;
using EasyEditor;
using MovementEffects;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.RalleVel
{
    public class Button : OptimizedBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public enum ButtonMode
        {
            OnClick,
            OnDown,
            OnRepeat
        }

        [Inspector(group = "Button Behaviour"), SerializeField] private ButtonMode _mode;
        [SerializeField, Visibility("_mode", ButtonMode.OnRepeat)] private float _firstActionDelay = 0.5f;
        [SerializeField, Visibility("_mode", ButtonMode.OnRepeat)] private float _repeatActionRate = 0.1f;

        [SerializeField] private bool _interactable = true;
        [SerializeField] private UnityEvent _action;
        [SerializeField] private UnityEvent _noInteractableAction;

        /// <summary>
        /// Only a change acts. Disabling mid-press releases the press and clears both flags, so the
        /// coming OnPointerUp fires nothing and any repeat chain stops at its next tick; disabling
        /// at other times fades to the disabled tint.
        /// </summary>
        public bool Interactable { get { return _interactable; } set {
                if(value != _interactable)
                {
                    _interactable = value;
                    if (_interactable)
                    {
                        PlayEnableAnimation();
                    }
                    else if (_pointerDown)
                    {
                        PlayReleaseAnimation();
                        _pointerDown = false;
                        _pointerEnter = false;
                    }
                    else
                    {
                        PlayDisableAnimation();
                    }
                }
            } }

        [Inspector(group = "Button Tint")]
        [SerializeField] private UnityEngine.UI.Graphic[] _tintGraphics;
        [SerializeField, Visibility("HasTintGraphics")] private float _tintDuration = 0.1f;
        [SerializeField, Visibility("HasTintGraphics")] private Color _noInteractableColor = new Color(1f, 1f, 1f, 0.5f);
        [SerializeField, Visibility("HasTintGraphics")] private Color _normalColor = Color.white;
        [SerializeField, Visibility("HasTintGraphics")] private Color _pressedColor = new Color(0.6f, 0.6f, 0.6f, 1f);

        [Inspector(group = "Button Scale")]
        [SerializeField] private RectTransform _scaleObject;
        [SerializeField, Visibility("HasScaleObject")] private float _scaleDuration = 0.1f;
        [SerializeField, Visibility("HasScaleObject")] private Vector2 _pressedScale = new Vector2(0.8f, 0.8f);

        /// <summary>
        /// Named as conditions in the Visibility attributes above.
        /// </summary>
        private bool HasTintGraphics { get { return _tintGraphics != null && _tintGraphics.Length > 0; } }
        private bool HasScaleObject { get { return _scaleObject != null; } }

        private bool _pointerDown;
        private bool _pointerEnter;
        private bool _repeating;
        private CoroutineHandle _repeatCoroutine;

        /// <summary>
        /// Uses zero fade time, so the button shows its state as soon as it is enabled.
        /// </summary>
        private void OnEnable()
        {
            if (_interactable)
            {
                for (int i = 0; i < _tintGraphics.Length; i++)
                {
                    // The two true arguments make the fade ignore time scale and include alpha.
                    _tintGraphics[i].CrossFadeColor(_normalColor, 0f, true, true);
                }
            }
            else
            {
                for (int i = 0; i < _tintGraphics.Length; i++)
                {
                    _tintGraphics[i].CrossFadeColor(_noInteractableColor, 0f, true, true);
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (_interactable)
            {
                PlayPressAnimation();
               
                if (_mode == ButtonMode.OnDown)
                {
                    _action.Invoke();
                }
                else if (_mode == ButtonMode.OnRepeat)
                {
                    // A new press cancels the last press's pending start or repeat; release does
                    // not, StartRepeating checks the pointer state when it fires instead.
                    if (_repeatCoroutine != null)
                    {
                        Timing.KillCoroutines(_repeatCoroutine);
                    }
                    _repeatCoroutine = Timing.CallDelayed(_firstActionDelay, StartRepeating);
                }

                _pointerDown = true;
                _pointerEnter = true;
            }
            else
            {
                _noInteractableAction.Invoke();
            }
        }

        /// <summary>
        /// Coming back over the button while still holding restores the pressed look.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_interactable && _pointerDown && !_pointerEnter)
            {
                PlayPressAnimation();
                _pointerEnter = true;
            }
        }

        /// <summary>
        /// Leaving only shows the released look; _pointerDown stays set, so coming back resumes the
        /// press.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            if (_interactable && _pointerDown && _pointerEnter)
            {
                PlayReleaseAnimation();
            }
            _pointerEnter = false;
        }

        /// <summary>
        /// An action fires only on a release over the button. OnDown already fired on press. In
        /// OnRepeat the release adds one more call: a 0.75 s hold with the defaults fires at 0.5,
        /// 0.6 and 0.7 s and again on release.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (_interactable && _pointerDown && _pointerEnter)
            {
                PlayReleaseAnimation();
                if(_mode == ButtonMode.OnClick || _mode == ButtonMode.OnRepeat)
                {
                    _action.Invoke();
                }
            }
            _pointerEnter = false;
            _pointerDown = false;
        }

        /// <summary>
        /// Repeating begins only if the pointer is held over the button when the first delay ends;
        /// otherwise this press gets no repeats.
        /// </summary>
        private void StartRepeating()
        {
            if (_pointerDown && _pointerEnter)
            {
                _repeating = true;
                _action.Invoke();
                _repeatCoroutine = Timing.CallDelayed(_repeatActionRate, CallRepeatingAction);
            }
        }

        /// <summary>
        /// Release ends the chain. Leaving the button while holding stops the rescheduling, and
        /// coming back does not restart it.
        /// </summary>
        private void CallRepeatingAction()
        {
            if (!_pointerDown)
            {
                _repeating = false;
                return;
            }

            if (_pointerEnter && _repeating)
            {
                _action.Invoke();
                _repeatCoroutine = Timing.CallDelayed(_repeatActionRate, CallRepeatingAction);
            }
        }

        private void PlayPressAnimation()
        {
            // A zero or negative duration snaps the scale instead of tweening.
            if (_scaleDuration > 0f)
            {
                _scaleObject.DOScale(new Vector3(_pressedScale.x, _pressedScale.y, 1f), _scaleDuration);
            }
            else
            {
                _scaleObject.localScale = new Vector3(_pressedScale.x, _pressedScale.y, 1f);
            }

            // Colors multiply per channel: white times (0.6, 0.6, 0.6, 1) gives (0.6, 0.6, 0.6,
            // 1), which keeps full alpha.
            Color tColor = _normalColor * _pressedColor;
            for(int i = 0; i < _tintGraphics.Length; i++)
            {
                _tintGraphics[i].CrossFadeColor(tColor, _tintDuration, true, true);
            }
        }

        private void PlayReleaseAnimation()
        {
            if (_scaleDuration > 0f)
            {
                _scaleObject.DOScale(new Vector3(1f, 1f, 1f), _scaleDuration);
            }
            else
            {
                _scaleObject.localScale = new Vector3(1f, 1f, 1f);
            }

            // Checks _interactable because the setter calls this after disabling, so the press
            // ends on the disabled tint.
            if (_interactable)
            {
                for (int i = 0; i < _tintGraphics.Length; i++)
                {
                    _tintGraphics[i].CrossFadeColor(_normalColor, _tintDuration, true, true);
                }
            }
            else
            {
                for (int i = 0; i < _tintGraphics.Length; i++)
                {
                    _tintGraphics[i].CrossFadeColor(_noInteractableColor, _tintDuration, true, true);
                }
            }
        }

        private void PlayEnableAnimation()
        {
            for (int i = 0; i < _tintGraphics.Length; i++)
            {
                _tintGraphics[i].CrossFadeColor(_normalColor, _tintDuration, true, true);
            }
        }

        private void PlayDisableAnimation()
        {
            for (int i = 0; i < _tintGraphics.Length; i++)
            {
                _tintGraphics[i].CrossFadeColor(_noInteractableColor, _tintDuration, true, true);
            }
        }
    }
}
