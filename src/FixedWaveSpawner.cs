/*
 * Runs enemy waves in a loop. StartWaves waits until no wave is spawning and no EnemyScript is
 * alive, raises EndWave, and appends a generated wave to the end of the list. It then waits
 * timeBetweenWaves, raises StartWave and spawns waves[currentWaveIndex]. Because generated waves
 * are appended, the preset waves play first in order and generated ones queue behind them.
 * SpawnWave draws enemies at random from the wave's groups until every count reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class FixedWaveSpawner : MonoBehaviour
{
    public GameObject[] enemyPrefabs;
    public GameObject queenPrefab;

    public List<Wave> waves = new List<Wave>();
    public float timeBetweenWaves = 5f;
    public Transform[] spawnPoints;

    private int currentWaveIndex = 0;
    private bool isSpawning = false;
    
    //Calls when wave starts
    public static System.Action<Wave> StartWave;
    //Calls when the wave ends
    public static System.Action<bool> EndWave;

    public static System.Action WinGame;

    /// <summary>
    /// Number of preset waves, added to the index when numbering generated waves.
    /// </summary>
    private int indexOffset;

    /// <summary>
    /// True only for the first clear check, before any wave has started. EndWave passes it on.
    /// </summary>
    private bool firstTime;

    [SerializeField]
    private Vector2 defaultSpawnInterval;

    [System.Serializable]
    public class EnemyGroup
    {
        public GameObject enemyPrefab;
        public int enemyCount;
    }

    [System.Serializable]
    public class Wave
    {
        public string waveName;
        public List<EnemyGroup> enemyGroups;
        public Vector2 spawnInterval;
    }

    private void Start()
    {
        indexOffset = waves.Count;
        firstTime = true;
        StartCoroutine(StartWaves());
    }

    private IEnumerator StartWaves()
    {
        while (currentWaveIndex <= waves.Count)
        {
            if (!isSpawning && FindObjectsOfType<EnemyScript>().Count() <= 0)
            {
                EndWave?.Invoke(firstTime);

                // Adds a new wave to the end of the list on every clear, so waves.Count grows by
                // one each cycle.
                GenerateWave();
                if (currentWaveIndex == waves.Count)
                {
                    WinGame?.Invoke();
                    break;
                }

                yield return new WaitForSeconds(timeBetweenWaves);

                firstTime = false;

                StartWave?.Invoke(waves[currentWaveIndex]);
                // StartCoroutine runs SpawnWave up to its first wait, so isSpawning is true and
                // the first enemy exists before the next check.
                StartCoroutine(SpawnWave(waves[currentWaveIndex]));
                currentWaveIndex++;
            }
            yield return null;
        }
    }

    private IEnumerator SpawnWave(Wave wave)
    {
        isSpawning = true;
        // A new list, but it holds the same EnemyGroup objects, so the decrements below use up the
        // stored wave's counts.
        List<EnemyGroup> possibleGroups = new List<EnemyGroup>();
        foreach (var item in wave.enemyGroups)
        {
            possibleGroups.Add(item);
        }

        bool leftToSpawn = true;
        while(leftToSpawn)
        {
            int count = 0;
            foreach (var item in possibleGroups)
            {
                count += item.enemyCount;
            }

            leftToSpawn = count > 0;
            // isSpawning stays true through the wait after the last spawn. The next wave can only
            // be considered once a pass finds the total at zero.
            isSpawning = leftToSpawn;

            // The int Random.Range excludes its upper bound, so every group can be picked.
            int index = Random.Range(0, possibleGroups.Count);

            if(possibleGroups[index].enemyCount > 0)
            {
                SpawnEnemy(possibleGroups[index].enemyPrefab);
                possibleGroups[index].enemyCount--;
                yield return new WaitForSeconds(Random.Range(wave.spawnInterval.x, wave.spawnInterval.y));
            }
            else
            {
                // Empty groups are dropped without a wait, so a later pick only lands on groups
                // that still have enemies.
                possibleGroups.RemoveAt(index);
            }
        }
        yield break;
    }

    public void SpawnEnemy(GameObject enemyPrefab)
    {
        if (spawnPoints.Length == 0)
        {
            Debug.LogWarning("No spawn points assigned.");
            return;
        }

        // Uses a random spawn point's position and rotation.
        Transform spawn = spawnPoints[Random.Range(0, spawnPoints.Length)];

        Instantiate(enemyPrefab, spawn.position, spawn.rotation);
    }

    public int waveTokens = 1;
    public int queenCost = 10;
    public int queenChance = 4;
    private void GenerateWave()
    {
        // Random.Range(3,5) with ints adds 3 or 4. The total persists across calls, so budgets
        // grow: 1, then 4 or 5, then 7 to 9.
        waveTokens += Random.Range(3,5);
        int tokens = waveTokens;

        Wave wave = new Wave();
        wave.enemyGroups = new List<EnemyGroup>();

        wave.waveName = $"Wave {currentWaveIndex + indexOffset + 1}";

        //Board the Queen!!
        if((currentWaveIndex + indexOffset + 1) % 3 == 0)
        {
            tokens -= queenCost;

            EnemyGroup queenGroup = new EnemyGroup();
            queenGroup.enemyPrefab = queenPrefab;
            queenGroup.enemyCount = GetDivisionsByThree(currentWaveIndex + indexOffset + 1);

            wave.enemyGroups.Add(queenGroup);

            wave.waveName = $"[//BOSS//] Wave {currentWaveIndex + indexOffset + 1}";
        }

        while(tokens > 0)
        {
            EnemyGroup group = new EnemyGroup();
            // The last prefab is reserved. It is picked only while more than queenCost tokens
            // remain and a 1-in-queenChance roll succeeds (25% with 4). Other picks come from
            // every index but the last.
            if (tokens > queenCost && Random.Range(1, queenChance+1) == 1)
                group.enemyPrefab = enemyPrefabs[enemyPrefabs.Length - 1];
            else
                group.enemyPrefab = enemyPrefabs[Random.Range(0, enemyPrefabs.Length - 1)];

            int count = Random.Range(3, 6);
            // One token buys one enemy. Example: 7 tokens give a group of up to 5, then the
            // remaining 2 become a group of 2.
            if (count > tokens)
                count = Mathf.Clamp(count, 1, tokens);

            tokens -= count;

            group.enemyCount = count;

            wave.enemyGroups.Add(group);
        }

        wave.spawnInterval = defaultSpawnInterval;

        waves.Add(wave);
    }

    /// <summary>
    /// For a multiple of three this returns number / 3, so wave 9 gets 3 queens. Any other number
    /// returns 0.
    /// </summary>
    private int GetDivisionsByThree(int number)
    {
        int count = 0;
        while (number % 3 == 0 && number > 0)
        {
            count++;
            number -= 3;
        }

        return count;
    }
}
