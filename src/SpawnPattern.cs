/*
 * A serializable wave description that splits its pellet total evenly across its spawn tiles and
 * starts, resets or pauses all of them together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SpawnPattern
{
    public int spawnTotal;
    public float spawnTime;
    public int    powerPelletIndex;
    public List<SpawnTile> spawnTiles;

    public void StartPatternSpawn(float delay)
    {
        if (spawnTiles.Count > 0)
        {
            // Integer division drops the remainder: 10 pellets over 3 tiles gives 3 each, so 9 are
            // announced and spawned. With no tiles nothing starts.
            int numPerTile = spawnTotal / spawnTiles.Count;
            ObjectManager.Instance.StartPelletSpawn(numPerTile * spawnTiles.Count);

            for (int i = 0; i < spawnTiles.Count; i++)
            {
                spawnTiles[i].ActivateSpawn(delay, numPerTile, spawnTime);
            }
        }
    }

    public void ResetPattern()
    {
        for (int i = 0; i < spawnTiles.Count; i++)
        {
            spawnTiles[i].ResetSpawn();
        }
    }

    public void PausePattern(bool pause)
    {
        for (int i = 0; i < spawnTiles.Count; i++)
        {
            spawnTiles[i].PauseSpawn(pause);
        }
    }

    /// <summary>
    /// The copy gets its own list, but the list holds the same SpawnTile objects as this pattern.
    /// </summary>
    public SpawnPattern Copy()
    {
        //Create a pattern table and copy everything
        SpawnPattern newPattern = new SpawnPattern();
        newPattern.spawnTotal = spawnTotal;
        newPattern.spawnTime = spawnTime;
        newPattern.powerPelletIndex = powerPelletIndex;
        newPattern.spawnTiles = new List<SpawnTile>();

        for (int i = 0; i < spawnTiles.Count; i++)
        {
            newPattern.spawnTiles.Add(spawnTiles[i]);
        }

        return newPattern;
    }
}
