using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts the live figures per colour and heart pair, and turns taps into a selection, then a link
/// that is good when each figure's heart has the other's colour.
/// </summary>
public class LoveController : com.RalleVel.Singleton<LoveController>
{
    [SerializeField] int _maxBadConnections;
    [SerializeField] BrokenHearth _brokenHearth;

    readonly Dictionary<(Color, Color), int> _lovers = new Dictionary<(Color, Color), int>();

    int _countGoodConnections;
    public int CountGoodConnections { get { return _countGoodConnections; } }
    int _countBadConnections;
    public int CountBadConnections { get { return _countBadConnections; } }

    Character _selectedCharacter;
    bool _gameOver;

    void Awake()
    {
        Character.OnCharacterKilled += Character_OnCharacterKilled;
    }

    void OnDestroy()
    {
        Character.OnCharacterKilled -= Character_OnCharacterKilled;
    }

    /// <summary>
    /// A selected figure whose select time runs out dies, and the selection goes with it.
    /// </summary>
    void Character_OnCharacterKilled(Character character)
    {
        if (character == _selectedCharacter)
        {
            _selectedCharacter = null;
        }
    }

    public void FallInLove(Color characterColor, Color hearthColor)
    {
        _lovers.TryGetValue((characterColor, hearthColor), out int count);
        _lovers[(characterColor, hearthColor)] = count + 1;
    }

    public void FallOutOfLove(Color characterColor, Color hearthColor)
    {
        _lovers[(characterColor, hearthColor)] -= 1;
    }

    /// <summary>
    /// True while a figure with these colours and one with them swapped both live.
    /// </summary>
    public bool CheckMatch(Color characterColor, Color hearthColor)
    {
        _lovers.TryGetValue((characterColor, hearthColor), out int lovers);
        _lovers.TryGetValue((hearthColor, characterColor), out int partners);
        return lovers > 0 && partners > 0;
    }

    void Update()
    {
        if (_gameOver || !Input.GetMouseButtonDown(0))
            return;

        Character character = com.RalleVel.Singleton<CharacterSpawnManager>.Instance.GetCharacterAt(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        if (character == null)
            return;

        if (_selectedCharacter == null)
        {
            _selectedCharacter = character;
            character.Select();
        }
        else if (character != _selectedCharacter)
        {
            Connect(_selectedCharacter, character);
        }
    }

    void Connect(Character first, Character second)
    {
        if (first.HearthColor == second.CharacterColor && second.HearthColor == first.CharacterColor)
        {
            _countGoodConnections += 1;
            com.RalleVel.Singleton<CharactersView>.Instance.ShineHearth();
        }
        else
        {
            _countBadConnections += 1;
            com.RalleVel.Singleton<CharactersView>.Instance.BreakHearth();
            Instantiate(_brokenHearth, second.transform.position, Quaternion.identity);
        }
        first.Unselect();
        second.Kill();
        _selectedCharacter = null;

        if (_countBadConnections >= _maxBadConnections)
        {
            _gameOver = true;
            com.RalleVel.Singleton<CharacterSpawnManager>.Instance.EndGame();
            com.RalleVel.Singleton<GameOverView>.Instance.Show();
        }
    }
}
