/*
 * Runs a room's enemy spawn waves. StartPattern begins a random pattern, then the next one comes
 * from either a 7.5 s timer coroutine or CompletePattern, until as many patterns have started as
 * the list holds. Both paths avoid repeating the previous pick, reserve the last list entry for
 * the final wave and may add a power pellet. They share _patternIndex, patternNum and
 * _currentPattern, and each restart of the timer begins a fresh wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class EnemyZone
{
    public Vector3 ZonePosition;
    public float ZoneRadius;
}

public class PatternManager : MonoBehaviour
{
	public const string COROUTINE_SPAWN_TIMER = "SpawnNextPatternOnTimer";
	
    [HideInInspector]
    public List<EnemyZone> enemyZones;
	[HideInInspector]
	public List<SpawnPattern> spawnPatterns;
	[HideInInspector]
	public List<Vector3>      powerPelletPoints;
	
    /// <summary>
    /// This counts the patterns started since StartPattern, and it decides when the last list entry
    /// is forced.
    /// </summary>
    private int _patternIndex;
    public  int PatternIndex
    {
        get { return _patternIndex; }
    }

    private SpawnPattern _currentPattern;
    /// <summary>
    /// List index of the running pattern, kept so it is not picked twice in a row.
    /// </summary>
    private int patternNum;

    private void Awake()
    {
        _currentPattern = spawnPatterns[0];
    }
	
	public void StartPattern()
	{
        _patternIndex = 0;
		
        if (spawnPatterns.Count > 0)
		{
            // The int Random.Range excludes its upper bound, so with 5 patterns this picks 0 to 3
            // and leaves the last one for the final pick.
            int rand = Random.Range(0, spawnPatterns.Count - 1);
            patternNum = rand;
            _currentPattern = spawnPatterns[patternNum];
            _currentPattern.StartPatternSpawn(ObjectManager.SpawnDelay);
            _patternIndex++;

            StartCoroutine(COROUTINE_SPAWN_TIMER);
		}
	}
	
	public void StopPatterns()
	{
        StopAllCoroutines();
	}

    /// <summary>
    /// Waits 7.5 s, then idles a frame at a time while the game state is anything but GAME, so
    /// pauses and menus delay the next wave.
    /// </summary>
    private IEnumerator SpawnNextPatternOnTimer()
	{
        yield return new WaitForSeconds(7.5f);
        while (GameManager.State != GameManager.GameState.GAME)
        {
            yield return 0;
        }

        if (_patternIndex < spawnPatterns.Count)
        {
            int rand = Random.Range(0, spawnPatterns.Count - 1);

            // A repeat pick is nudged to the next index; since the pick is at most Count − 2 the
            // nudge stays in range.
            if (rand == patternNum)
            {
                if (rand + 1 >= spawnPatterns.Count && rand > 0)
                {
                    rand--;
                }
                else
                {
                    rand++;
                }
            }

            patternNum = rand;

            // Forces the final list entry when this start is the last one: with 4 patterns, an
            // index of 3 gives 3 + 1 ≥ 4.
            if (_patternIndex + 1 >= spawnPatterns.Count)
            {
                patternNum = spawnPatterns.Count - 1;
            }

            _currentPattern = spawnPatterns[patternNum];

            // The wave starts only if enough pellets remain for its total. Otherwise the index
            // stays put and the restarted timer tries again.
            if (_currentPattern.spawnTotal <= ObjectManager.Instance.PelletsLeft)
            {
                _currentPattern.StartPatternSpawn(ObjectManager.SpawnDelay);
                _patternIndex++;

                //Spawn in a power pellet with the final pattern
                if (_patternIndex % 2 == 0)
                {
                    // With 4 patterns the fourth start makes the index 4, which is even and 4 + 1
                    // ≥ 4, so a pellet spawns; with 5 patterns the final index 5 is odd and none
                    // spawns.
                    if (_patternIndex + 1  >= spawnPatterns.Count)
                    {
                        ObjectManager.Instance.SpawnPowerPellet();
                    }
                }
            }
            
            StopCoroutine(COROUTINE_SPAWN_TIMER);
            StartCoroutine(COROUTINE_SPAWN_TIMER);
        }
    }

    public void Reset()
    {
        _currentPattern.ResetPattern();
    }

    public void Pause(bool pause)
    {
        _currentPattern.PausePattern(pause);
    }

    /// <summary>
    /// Called when the current wave is cleared. It returns true only once every pattern has
    /// started, which marks the room complete. Otherwise it starts the next wave at once with the
    /// timer's selection, minus the pellet check, and restarts the timer.
    /// </summary>
    public bool CompletePattern()
    {
        //Are there more patterns?
        if (_patternIndex < spawnPatterns.Count)
        {
            int rand = Random.Range(0, spawnPatterns.Count - 1);

            if (rand == patternNum)
            {
                if (rand + 1 >= spawnPatterns.Count && rand > 0)
                {
                    rand--;
                }
                else
                {
                    rand++;
                }
            }

            patternNum = rand;

            if (_patternIndex + 1 >= spawnPatterns.Count)
            {
                patternNum = spawnPatterns.Count - 1;
            }

            _currentPattern = spawnPatterns[patternNum];
            _currentPattern.StartPatternSpawn(ObjectManager.SpawnDelay);
            _patternIndex++;

            //Spawn in a power pellet
            if (_patternIndex % 2 == 0)
            {
                if (_patternIndex + 1 >= spawnPatterns.Count)
                {
                    ObjectManager.Instance.SpawnPowerPellet();
                }
            }

            StopCoroutine(COROUTINE_SPAWN_TIMER);
            StartCoroutine(COROUTINE_SPAWN_TIMER);

            return false;
        }

        return true;
    }
	
	/// <summary>
	/// Editor view: red wire spheres for enemy zones and a white closed outline through the power
	/// pellet points, both offset by the room's position.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
        Gizmos.color = Color.red;
        int i;
        Vector3 roomPos = transform.position;

        for (i = 0; i < enemyZones.Count; i++)
        {
            Gizmos.DrawWireSphere(roomPos + enemyZones[i].ZonePosition, enemyZones[i].ZoneRadius);
        }

        Gizmos.color = Color.white;

		// Draw Power Pellet Polygon
        for (i = 0; i < powerPelletPoints.Count - 1; i++)
		{
			Gizmos.DrawLine(roomPos + powerPelletPoints[i], roomPos + powerPelletPoints[i+1]);
		}
		
		// Close Loop
		if (powerPelletPoints.Count > 1)
		{
            Gizmos.DrawLine(roomPos + powerPelletPoints[powerPelletPoints.Count - 1], roomPos + powerPelletPoints[0]);
		}
	}
}
