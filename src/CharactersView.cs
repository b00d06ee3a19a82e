/*
 * Drives the game HUD. It pulses the good and bad connection counters, shakes the camera on a
 * broken heart, and shows the selected figure in a preview that shrinks and recolors its frame
 * over that figure's select duration. If that figure is killed first, the preview is cleared early
 * through a single OnCharacterKilled listener kept in _selectedCharacterKilled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CharactersView : com.RalleVel.Singleton<CharactersView>
{
    [SerializeField] RectTransform _shiningHearthPanel;
    [SerializeField] Text _shiningHearthText;
    [SerializeField] RectTransform _brokenHearthPanel;
    [SerializeField] Text _brokenHearthText;
    [SerializeField] Image _selectedCharacterFrame;
    [SerializeField] Image _selectedCharacter;
    [SerializeField] Image _selectedCharacterHearth;
    [SerializeField] Color _selectedCharacterColor;
    [SerializeField] Color _finalSelectedCharacterColor;
    [SerializeField] Color _unselectedCharacterColor;
    Tweener _scaleTweener;
    Tweener _colorTweener;
    Action<Character> _selectedCharacterKilled;

    void OnDestroy()
    {
        Character.OnCharacterKilled -= _selectedCharacterKilled;
    }

    /// <summary>
    /// The counter reads LoveController at call time, then pulses to scale 1.5 and back, 0.25 s
    /// each way.
    /// </summary>
    public void ShineHearth()
    {
        _shiningHearthText.text = $"x{com.RalleVel.Singleton<LoveController>.Instance.CountGoodConnections}";
        _shiningHearthPanel.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.25f).OnComplete(()=> 
        {
            _shiningHearthPanel.DOScale(new Vector3(1f, 1f, 1f), 0.25f);
        });
    }
    public void BreakHearth()
    {
        _brokenHearthText.text = $"x{com.RalleVel.Singleton<LoveController>.Instance.CountBadConnections}";
        _brokenHearthPanel.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.25f).OnComplete(() =>
        {
            _brokenHearthPanel.DOScale(new Vector3(1f, 1f, 1f), 0.25f);
        });
        // A quarter-second shake: up to 0.05 units of movement and 2 degrees of rotation, vibrato
        // 50.
        Camera.main.transform.DOShakePosition(0.25f, 0.05f, 50);
        Camera.main.transform.DOShakeRotation(0.25f, 2f, 50);
    }

    public void SelectCharacter(Character character)
    {
        // Scale is reset because the last selection's tween may have left the preview at 0.
        _selectedCharacter.transform.localScale = new Vector3(1f, 1f, 1f);
        _selectedCharacter.gameObject.SetActive(true);
        _selectedCharacter.sprite = character.CharacterSprite.sprite;
        _selectedCharacter.color = character.CharacterColor;
        _selectedCharacterHearth.color = character.HearthColor;
        _selectedCharacterFrame.color = _selectedCharacterColor;
        // The frame tweens from _selectedCharacterColor to the final color over the same duration
        // Character.Select uses for its kill timer, then snaps to the unselected color.
        _colorTweener = _selectedCharacterFrame.DOColor(_finalSelectedCharacterColor, character.SelectDuration).OnComplete(()=> 
        {
            _selectedCharacterFrame.color = _unselectedCharacterColor;
        });
        _scaleTweener = _selectedCharacter.transform.DOScale(0f, character.SelectDuration).SetEase(Ease.InQuad).OnComplete(()=> 
        {
            // Unity null checks, since the view or the preview may be destroyed before the tween
            // ends.
            if (this != null && _selectedCharacter != null)
            {
                _selectedCharacter.gameObject.SetActive(false);
                _scaleTweener = null;
            }
        });

        // Replaces the last selection's listener, and OnDestroy removes it; it ignores other
        // figures.
        Character.OnCharacterKilled -= _selectedCharacterKilled;
        _selectedCharacterKilled = (killedCharacter) =>
        {
            if (this != null && character == killedCharacter)
            {
                // Complete jumps each tween to its end and runs its OnComplete, so the frame takes
                // the unselected color and the preview hides at once.
                if (_scaleTweener != null)
                {
                    _scaleTweener.Complete();
                    _scaleTweener = null;
                }
                if (_colorTweener != null)
                {
                    _colorTweener.Complete();
                    _colorTweener = null;
                }
                _selectedCharacter.gameObject.SetActive(false);
            }
        };
        Character.OnCharacterKilled += _selectedCharacterKilled;
    }
}
