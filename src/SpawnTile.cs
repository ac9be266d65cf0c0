/*
 * One spawn point that plays its tile animation and releases pellets from a coroutine, with one
 * spawn run at a time per tile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnTile : MonoBehaviour
{
    public SmoothMoves.BoneAnimation animBase;
    public Vector3 spawnTarget;

    private const string ANIM_SPAWN_ENTRY   = "On";
    private const string ANIM_SPAWN_ACTIVE  = "Activating";
    private const string ANIM_SPAWN_EXIT    = "ShuttingDown";
    private const string ANIM_RESET         = "Reset";

    private bool isPaused;

    /// <summary>
    /// Stopping first means a new activation replaces any run still in progress.
    /// </summary>
    public void ActivateSpawn(float delay, int num, float time)
    {
        StopAllCoroutines();
        StartCoroutine(SpawnUnits(delay, num, time));
    }

    public void ResetSpawn()
    {
        if (animBase)
        {
            animBase.Play(ANIM_RESET);
        }

        StopAllCoroutines();
    }

    public void PauseSpawn(bool pause)
    {
        isPaused = pause;

        if (animBase)
        {
            animBase.animation.enabled = !pause;
        }
    }

    /// <summary>
    /// Plays Activating, waits the delay, plays On, then spawns num pellets spaced time / num
    /// apart, so 5 pellets over 2.5 s are 0.5 s apart. With num zero the loop never runs.
    /// </summary>
    private IEnumerator SpawnUnits(float delay, int num, float time)
    {
        if (animBase)
        {
            animBase.Play(ANIM_SPAWN_ACTIVE);
        }

        yield return new WaitForSeconds(delay);

        if (animBase)
        {
            animBase.Play(ANIM_SPAWN_ENTRY);
        }

        int spawn = num;
        float spawnDelay = time / spawn;

        ObjectManager mgr = ObjectManager.Instance;
        // The tile position is read once, so moving the tile mid-run does not move later pellets.
        Vector3 spawnPos = transform.position;

        while (spawn > 0)
        {
            // While paused the loop waits a frame at a time without spending a pellet.
            if (!isPaused)
            {
                mgr.SpawnPellet(spawnPos + spawnTarget, spawnPos);

                spawn--;

                yield return new WaitForSeconds(spawnDelay);
            }
            else
            {
                yield return 0;
            }
        }

        if (animBase)
        {
            animBase.Play(ANIM_SPAWN_EXIT);
        }
    }
}
