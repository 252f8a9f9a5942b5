using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs endless mode: each wave spawns EndlessAI ships at the spawn points, more and stronger as
/// the waves go on, and raises WaveStart; sinking the last one raises WaveClear, and the next wave
/// waits for LoadNextWave (the wave-complete menu's button). Losing the ship raises WaveFailed and
/// ends the run. Kills over the whole run are kept in TotalWaveStats. Instance is set only while an
/// endless scene is loaded, which is how other screens tell endless mode from a mission.
/// </summary>
public class EndlessManager : MonoBehaviour
{
    public class WaveStats
    {
        public int Kills;
    }

    public static EndlessManager Instance { get; private set; }

    [Header("Enemies")]
    public GameObject EnemyPrefab;
    public Transform[] SpawnPoints;
    /// <summary>
    /// Wave n draws from the first n types, so later waves bring the bigger ships.
    /// </summary>
    public ShipType[] ShipTypes;

    [Header("Waves")]
    public int FirstWaveEnemies = 1;
    public int WavesPerExtraEnemy = 2;
    public int MaxEnemies = 5;
    public float StatsIncreasePerWave = 0.1f;
    /// <summary>
    /// From this wave on the enemies lead their shots (0: never).
    /// </summary>
    public int AimbotFromWave = 5;

    private readonly List<Transform> waveEnemies = new List<Transform>();
    private bool runOver;

    public int CurrentWave { get; private set; }
    public WaveStats TotalWaveStats { get; private set; }

    private void Awake()
    {
        Instance = this;
        TotalWaveStats = new WaveStats();
    }

    private void OnEnable()
    {
        EventManager.OnEnemyKilled += OnEnemyKilled;
        EventManager.OnPlayerKilled += OnPlayerKilled;
        EventManager.OnWaveFailed += OnWaveFailed;
    }

    private void OnDisable()
    {
        EventManager.OnEnemyKilled -= OnEnemyKilled;
        EventManager.OnPlayerKilled -= OnPlayerKilled;
        EventManager.OnWaveFailed -= OnWaveFailed;
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    private void Start()
    {
        LoadNextWave();
    }

    /// <summary>
    /// Starts the next wave; does nothing once the run is over or while a wave is still afloat.
    /// </summary>
    public void LoadNextWave()
    {
        if (runOver || waveEnemies.Count > 0)
            return;

        ++CurrentWave;
        int count = Mathf.Min(MaxEnemies, FirstWaveEnemies + (CurrentWave - 1) / Mathf.Max(1, WavesPerExtraEnemy));
        float statsModifier = 1f + (CurrentWave - 1) * StatsIncreasePerWave;
        bool hasAimbot = AimbotFromWave > 0 && CurrentWave >= AimbotFromWave;

        for (int i = 0; i < count; i++)
            SpawnEnemy(i, statsModifier, hasAimbot);

        EventManager.WaveStart(CurrentWave);
    }

    private void SpawnEnemy(int index, float statsModifier, bool hasAimbot)
    {
        Transform point = SpawnPoints != null && SpawnPoints.Length > 0 ? SpawnPoints[index % SpawnPoints.Length] : transform;
        GameObject enemy = Instantiate(EnemyPrefab, point.position, point.rotation);
        waveEnemies.Add(enemy.transform);

        ShipType type = default(ShipType);
        if (ShipTypes != null && ShipTypes.Length > 0)
            type = ShipTypes[Random.Range(0, Mathf.Min(ShipTypes.Length, CurrentWave))];

        EndlessAI ai = enemy.GetComponent<EndlessAI>();
        if (ai != null)
            ai.SetEnemy(type, statsModifier, hasAimbot);
    }

    private void OnEnemyKilled(Transform enemy)
    {
        if (runOver || !waveEnemies.Remove(enemy))
            return;

        ++TotalWaveStats.Kills;
        if (waveEnemies.Count == 0)
            EventManager.WaveClear(CurrentWave);
    }

    private void OnPlayerKilled()
    {
        if (!runOver)
            EventManager.WaveFailed(CurrentWave);
    }

    private void OnWaveFailed(int wave)
    {
        runOver = true;
    }
}
