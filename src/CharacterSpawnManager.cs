/*
 * Builds a width-by-height grid of spawners one unit apart, staggers their first spawns, answers
 * which figure sits at a world point, and passes EndGame to each spawner still present.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterSpawnManager : com.RalleVel.Singleton<CharacterSpawnManager>
{
    [SerializeField] int _height;
    [SerializeField] int _width;
    [SerializeField] CharacterSpawner _characterSpawnerprefab;
    CharacterSpawner[,] _characterSpawners;
    [SerializeField] float _timeBetweenFirstSpawn = 1f;

    void Start()
    {
        _characterSpawners = new CharacterSpawner[_width, _height];
        // Integer division: width 5 gives -2 + 0.5 = -1.5, so even grids are centred on x = 0 and
        // odd ones sit half a cell off.
        float x0 = -_width / 2 + 0.5f;
        float y0 = -_height / 2 + 0.2f;

        // One start offset per cell: 0, 1×interval, 2×interval and so on. Each spawner draws one
        // without replacement, so with a 1 s interval a 3×2 grid fills one random cell per second
        // from 0 to 5 s.
        int spotCount = _width * _height;
        List<float> timeOptions = new List<float>();
        for (int i = 0; i < spotCount; i++)
        {
            timeOptions.Add(_timeBetweenFirstSpawn * i);
        }

        for (int j = 0; j < _height; j++)
        {
            float y = y0 + j;
            for (int i = 0; i < _width; i++)
            {
                float x = x0 + i;
                _characterSpawners[i, j] = Instantiate(_characterSpawnerprefab, new Vector3(x, y, 0f), Quaternion.identity);
                int index = Random.Range(0, timeOptions.Count);
                float t = timeOptions[index];
                timeOptions.RemoveAt(index);
                _characterSpawners[i, j].PrepareSpawn(t);
            }
        }
    }

    /// <summary>
    /// Inverts the placement in Start: for width 4, cell 0 sits at x = -1.5, and RoundToInt(-1.5 +
    /// 2 - 0.5) gives 0. Points off the grid return null, and so does a cell whose spawner is
    /// between figures.
    /// </summary>
    public Character GetCharacterAt(Vector2 pos)
    {
        float x0 = _width / 2;
        float y0 = _height / 2 + 0.5f - 0.2f;
        int x = Mathf.RoundToInt(pos.x + x0 - 0.5f);
        int y = Mathf.RoundToInt(pos.y + y0 - 0.5f);
        if (x < 0 || x >= _width || y < 0 || y >= _height)
            return null;

        return _characterSpawners[x, y].Character;
    }

    public void EndGame()
    {
        for (int j = 0; j < _height; j++)
        {
            for (int i = 0; i < _width; i++)
            {
                if (_characterSpawners[i, j] != null)
                {
                    _characterSpawners[i, j].EndGame();
                }
            }
        }
    }
}
