/*
 * Owns one grid cell: it spawns a figure after a given delay, and when that figure raises
 * OnCharacterKilled it schedules the next one after a random time between _minSpawnTime and
 * _maxSpawnTime.
 */
using MovementEffects;
using System;
using UnityEngine;

public class CharacterSpawner : MonoBehaviour
{
    public Character Character { get { return _character; } }

    [SerializeField] float _minSpawnTime = 1f;
    [SerializeField] float _maxSpawnTime = 15f;

    [SerializeField] Character _characterPrefab;
    Character _character;

    CoroutineHandle _spawnCoroutine;

    private void OnDestroy()
    {
        Character.OnCharacterKilled -= Character_OnCharacterKilled;
    }

    private void Awake()
    {
        Character.OnCharacterKilled += Character_OnCharacterKilled;
    }

    void Character_OnCharacterKilled(Character character)
    {
        if (character == _character)
        {
            PrepareSpawn(UnityEngine.Random.Range(_minSpawnTime, _maxSpawnTime));
        }
    }

    public void PrepareSpawn(float time)
    {
        // Unity's null check skips scheduling on a destroyed spawner; clearing _character makes
        // Character return null until the next spawn.
        if (this != null)
        {
            _character = null;
            _spawnCoroutine = Timing.CallDelayed(time, SpawnCharacter);
        }
    }

    void SpawnCharacter()
    {
        _spawnCoroutine = null;
        // Passing false for worldPositionStays keeps the prefab's local placement under the
        // spawner's transform.
        _character = Instantiate(_characterPrefab, transform, false);
    }

    public void EndGame()
    {
        // Killed first, so the respawn that its death schedules is cancelled too.
        if (_character != null)
        {
            _character.Kill();
        }
        if (_spawnCoroutine != null)
        {
            Timing.KillCoroutines(_spawnCoroutine);
        }
    }
}
