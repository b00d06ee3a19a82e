/*
 * Runs one grid figure from spawn to removal. Awake picks a random sprite pair, a body color and a
 * different heart color, registers that pair with LoveController, and schedules Kill after a
 * lifetime that shrinks as good connections grow. Select swaps the remaining lifetime for a short
 * one and shows the figure in CharactersView. Kill acts once: it shrinks and destroys the figure,
 * takes its pair out of LoveController and raises OnCharacterKilled. Each live figure listens to
 * both static events to refresh its heart shine.
 */
using DG.Tweening;
using System;
using UnityEngine;
using MovementEffects;

public class Character : com.RalleVel.OptimizedBehaviour
{
    public static event Action<Character> OnCharacterSpawn;
    public static event Action<Character> OnCharacterKilled;

    /// <summary>
    /// Pairs a body sprite with its shine overlay; Awake copies both from one randomly picked
    /// entry.
    /// </summary>
    [Serializable]
    public class CharacterView
    {
        [SerializeField] Sprite _sprite;
        public Sprite Sprite { get { return _sprite; } }

        [SerializeField] Sprite _shineSprite;
        public Sprite ShineSprite { get { return _shineSprite; } }
    }

    [SerializeField] CharacterView[] _characterViews;
    public CharacterView[] CharacterViews { get { return _characterViews; } }
    /// <summary>
    /// Awake takes the heart color from the entries other than the body color, so this needs at
    /// least two.
    /// </summary>
    [SerializeField] Color[] _characterColors;
    public Color[] CharacterColors { get { return _characterColors; } }

    [SerializeField] SpriteRenderer _characterSprite;
    public SpriteRenderer CharacterSprite { get { return _characterSprite; } }

    [SerializeField] SpriteRenderer _characterShineSprite;
    [SerializeField] SpriteRenderer _hearthSprite;
    [SerializeField] SpriteRenderer _hearthShineSprite;

    /// <summary>
    /// Lifetime is _startDuration plus _durationChangePerMatch per good connection, floored at
    /// _minDuration: with the defaults, 10 connections give 30 - 5 = 25 s, and 60 give 0, which is
    /// raised to 5 s.
    /// </summary>
    [SerializeField] float _startDuration = 30f;
    [SerializeField] float _durationChangePerMatch = -0.5f;
    [SerializeField] float _minDuration = 5f;
    [SerializeField] float _selectDuration = 1f;
    public float SelectDuration { get { return _selectDuration; } }

    Color _characterColor;
    public Color CharacterColor { get { return _characterColor; } }
    Color _hearthColor;
    public Color HearthColor { get { return _hearthColor; } }

    bool _killed;
    CoroutineHandle _killCoroutine;

    float _selectedTime;

    /// <summary>
    /// The events are static, so without this a figure destroyed before Kill ran would stay
    /// subscribed.
    /// </summary>
    private void OnDestroy()
    {
        OnCharacterSpawn -= Character_OnCharacterSpawnOrKilled;
        OnCharacterKilled -= Character_OnCharacterSpawnOrKilled;
    }

    void Awake()
    {
        CharacterView characterView = _characterViews[UnityEngine.Random.Range(0, _characterViews.Length)];
        _characterColor = _characterColors[UnityEngine.Random.Range(0, _characterColors.Length)];
        // Collects the colors other than the chosen body color, so the heart color is drawn from
        // the rest.
        Color[] colors = new Color[_characterColors.Length - 1];
        int currentIndex = 0;
        for (int i = 0; i < _characterColors.Length; i++)
        {
            if (_characterColors[i] == _characterColor)
                continue;

            colors[currentIndex] = _characterColors[i];
            currentIndex += 1;
        }
        _hearthColor = colors[UnityEngine.Random.Range(0, colors.Length)];

        _characterSprite.sprite = characterView.Sprite;
        _characterSprite.color = _characterColor;
        _characterShineSprite.sprite = characterView.ShineSprite;
        _characterShineSprite.color = _characterColor;
        _hearthSprite.color = _hearthColor;
        _hearthShineSprite.color = _hearthColor;
        com.RalleVel.Singleton<LoveController>.Instance.FallInLove(_characterColor, _hearthColor);
        CheckHearthShine();

        _characterSprite.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack);

        float tDuration = Mathf.Max(_minDuration, _startDuration + _durationChangePerMatch * com.RalleVel.Singleton<LoveController>.Instance.CountGoodConnections);

        _killCoroutine = Timing.CallDelayed(tDuration, Kill);

        // Raised before subscribing, so this figure's own handler does not run for its own spawn.
        OnCharacterSpawn?.Invoke(this);
        OnCharacterSpawn += Character_OnCharacterSpawnOrKilled;
        OnCharacterKilled += Character_OnCharacterSpawnOrKilled;
    }

    /// <summary>
    /// A figure of this heart's color appearing or dying can change whether LoveController reports
    /// a match, so the shine is rechecked.
    /// </summary>
    void Character_OnCharacterSpawnOrKilled(Character character)
    {
        if(character.CharacterColor == HearthColor)
        {
            CheckHearthShine();
        }
    }

    void CheckHearthShine()
    {
        _hearthShineSprite.gameObject.SetActive(com.RalleVel.Singleton<LoveController>.Instance.CheckMatch(_characterColor, _hearthColor));
    }

    /// <summary>
    /// Replaces the remaining lifetime with _selectDuration, so a selected figure dies after that
    /// delay unless Unselect or another Kill call comes first.
    /// </summary>
    public void Select()
    {
        _characterShineSprite.gameObject.SetActive(true);
        if (_killCoroutine != null)
        {
            Timing.KillCoroutines(_killCoroutine);
        }
        _killCoroutine = Timing.CallDelayed(_selectDuration, Kill);
        com.RalleVel.Singleton<CharactersView>.Instance.SelectCharacter(this);
    }

    /// <summary>
    /// Unselect ends the figure at once rather than returning it to the grid.
    /// </summary>
    public void Unselect()
    {
        _characterShineSprite.gameObject.SetActive(false);
        Kill();
    }

    public void Kill()
    {
        // The flag turns every call after the first into a no-op, so the timer, Unselect and
        // EndGame may all reach here.
        if (!_killed)
        {
            _killed = true;
            if (_killCoroutine != null)
            {
                Timing.KillCoroutines(_killCoroutine);
            }

            // Destroy waits for the 0.5 s shrink; Unity's null check skips it if the object is
            // already gone.
            Tweener scaleTween = _characterSprite.transform.DOScale(new Vector3(0f, 0f, 1f), 0.5f).SetEase(Ease.InBack);
            scaleTween.OnComplete(() =>
            {
                if (this != null)
                {
                    Destroy(gameObject);
                }
            });
            _hearthSprite.gameObject.SetActive(false);

            com.RalleVel.Singleton<LoveController>.Instance.FallOutOfLove(_characterColor, _hearthColor);

            // Unsubscribed before raising the event, so this figure ignores its own death and any
            // events during its shrink.
            OnCharacterSpawn -= Character_OnCharacterSpawnOrKilled;
            OnCharacterKilled -= Character_OnCharacterSpawnOrKilled;
            OnCharacterKilled?.Invoke(this);
        }
    }
}
