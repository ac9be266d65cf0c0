/*
 * Runs the end-of-run screen: a three-slot prize minigame, a stats page that can be swapped in for
 * it, and the final endgame controls. Enable fills the stats pie chart, fades the panel in after
 * half a second and unlocks the prize button. Pressing that button draws a prize type and reveals
 * three icons slot by slot in a coroutine. The coroutine then either applies the prize or, on a
 * bust, shows mismatched random icons. Every outcome except a revive then ends the room and saves
 * stats before the endgame controls appear; currentPrize and statsActive carry state between these
 * steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Helpers;

public class PanelEndgame : MonoBehaviour
{
    /// <summary>
    /// Scores at or below this value get a REVIVE_PERCENT chance of a forced revive before the
    /// weighted draw.
    /// </summary>
    private const int REVIVE_SCORE = 20000;
    private const float REVIVE_PERCENT = 0.5f;

    /// <summary>
    /// Pairs a prize type with the values its slots can land on and an icon per value; Values and
    /// Icons are read with the same index in DisplayPrizeIcons.
    /// </summary>
    public class PrizeGroup
    {
        public PrizeType Type;
        public int[] Values;
        public string[] Icons;

        public PrizeGroup(PrizeType type, int[] vals, string[] icons)
        {
            this.Type = type;
            this.Values = vals;
            this.Icons = icons;
        }

        public int Size { get { return Values.Length; } }
        /// <summary>
        /// Random.Range with int bounds excludes the upper bound, so every index it returns lies
        /// inside Icons.
        /// </summary>
        public string RandomIcon { get { return Icons[Random.Range(0, Icons.Length)]; } }
    }

    /// <summary>
    /// These numeric values double as indices into PRIZE_GROUPS, so the order of that list has to
    /// stay in step with this enum.
    /// </summary>
    public enum PrizeType
    {
        POINTS_MINION = 0,
        POINTS_ENEMY = 1,
        MULTIPLIER = 2,
        REVIVE = 3,
        RETRY = 4,
        BUST = 5
    }

    /// <summary>
    /// Entry order matches the PrizeType values, because OnButton_SelectPrize looks groups up by
    /// (int)prize.
    /// </summary>
    private List<PrizeGroup> PRIZE_GROUPS = new List<PrizeGroup> 
    {
        new PrizeGroup(PrizeType.POINTS_MINION, new int[] { 1, 3, 5 }, new string[] { "Minion_1", "Minion_2", "Minion_3" }),
        new PrizeGroup(PrizeType.POINTS_ENEMY, new int[] { 1, 3, 5 }, new string[] { "MadScientist_1", "MadScientist_2", "MadScientist_3" }),
        new PrizeGroup(PrizeType.MULTIPLIER, new int[] { 1, 3, 5 }, new string[] { "Multiplier", "Multiplier_3", "Multiplier_5" }),
        new PrizeGroup(PrizeType.REVIVE, new int[] { 1 }, new string[] { "LifeFull" }),
        new PrizeGroup(PrizeType.RETRY, new int[] { 1 }, new string[] { "PickAxe" }),
        new PrizeGroup(PrizeType.BUST, new int[3], new string[] { "Evil" }),
    };

    /// <summary>
    /// Type and weight pairs handed to Functions.Choose for the prize draw; MULTIPLIER carries a
    /// weight of 0.
    /// </summary>
    private List<WeightedObject> PRIZES = new List<WeightedObject>
    {
        new WeightedObject(PrizeType.BUST, 25),
        new WeightedObject(PrizeType.POINTS_MINION, 35),
        new WeightedObject(PrizeType.MULTIPLIER, 0),
        new WeightedObject(PrizeType.POINTS_ENEMY, 25),
        new WeightedObject(PrizeType.RETRY, 10),
        new WeightedObject(PrizeType.REVIVE, 5)
    };

    public SmoothMoves.BoneAnimation animBase;
    public GameObject minigameObjects;
    public GameObject endgameObjects;
    public GameObject statsObjects;
    public ParticleSystem prizeVFX;
    public UISprite[] spritePrizes;
    public UILabel labelInfo;
    public UILabel labelButton;

    public GameObject buttonStats;
    public GameObject buttonPrize;

    public UISprite spriteRanks;
    public UILabel labelPellets;
    public UILabel labelEnemies;
    public UILabel labelChasers;
    public UILabel labelRooms;
    public UISprite circlePellets;
    public UISprite circleEnemies;
    public UISprite circleChasers;
    public UISprite circleRooms;

    private PrizeType currentPrize;
    private bool statsActive;

    private void Awake()
    {
        spriteRanks.spriteName = "GooglePlay";
    }
    /// <summary>
    /// Resets the panel to its minigame page. The panel starts fully transparent and the prize
    /// slots are hidden until DelayedEnable and the reveal coroutines show them.
    /// </summary>
    public void Enable()
    {
        animBase.enabled = true;
        animBase.mRenderer.enabled = true;
        GetComponent<UIPanel>().alpha = 0;

        gameObject.SetActive(true);
        minigameObjects.SetActive(true);
        statsObjects.SetActive(false);
        endgameObjects.SetActive(false);

        SetStats();
        labelInfo.text = string.Empty;
        for (int i = 0; i < spritePrizes.Length; i++)
        {
            spritePrizes[i].alpha = 0;
        }

        animBase.Play("Minigame_Entry", PlayMode.StopAll);
        animBase.PlayQueued("MiniGame_SpinCycle");

        StartCoroutine("DelayedEnable");

		AudioManager.Instance.PlayUIMiniGameRollAudio();
    }
    /// <summary>
    /// Fades the panel in and unlocks the prize button only after the entry animation has run for
    /// half a second, so the button cannot be pressed during the entry.
    /// </summary>
    private IEnumerator DelayedEnable()
    {
        yield return new WaitForSeconds(0.5f);
        GetComponent<UIPanel>().alpha = 1;

        labelInfo.text = Localization.Localize("EndgamePrizeTitle");
        buttonPrize.collider.enabled = true;
    }
    public void Disable(bool retry)
    {
        prizeVFX.Stop();
        prizeVFX.Clear();

        // Captured before statsActive is cleared, because the exit animation below depends on
        // which page was showing.
        bool wasStatsActive = statsActive;
        if (statsActive)
        {
            // Closes the timed analytics event that StatsToggle opened when the stats page was
            // shown.
            AnalyticsManager.EndTimedEvent("Endgame Stats");
        }
        statsActive = false;

        labelButton.text = Localization.Localize("StatsButton");

        gameObject.SetActive(false);
        // Four exits: a retry from the stats page or from the minigame, or leaving from the stats
        // page or from the lower monitor.
        animBase.Play(retry ? (wasStatsActive ? "Revive_Exit_Stats" : "Revive_Exit_Minigame") : (wasStatsActive ? "Stats_Exit" : "Monitor_06_Exit"), PlayMode.StopAll);
    }
    /// <summary>
    /// When run as a coroutine, hides the bone animation half a second after an exit animation
    /// starts.
    /// </summary>
    public IEnumerator DisableAnim()
    {
        yield return new WaitForSeconds(0.5f);
        animBase.enabled = false;
        animBase.mRenderer.enabled = false;
    }
    /// <summary>
    /// Only one draw runs per minigame: the prize button's collider is turned off here and is
    /// turned back on only by DelayedEnable.
    /// </summary>
    public void OnButton_SelectPrize()
    {
        buttonPrize.collider.enabled = false;
        animBase.Play("BigRedButton_Exit");
        AudioManager.Instance.PlayUISelectAudio();

        PrizeType prize;
        // At 20000 points or less, a roll at or below 0.5 forces REVIVE. Otherwise, and for any
        // score above 20000, the type comes from the weighted PRIZES list.
        if (ScoreManager.Score <= REVIVE_SCORE)
        {
            float percent = Random.Range(0, 1f);
            if(percent <= REVIVE_PERCENT)
            {
                prize = currentPrize = PrizeType.REVIVE;
            }
            else
            {
                prize = currentPrize = (PrizeType)Functions.Choose(PRIZES).obj;
            }
        }
        else
        {
            prize = currentPrize = (PrizeType)Functions.Choose(PRIZES).obj;
        }

        PrizeGroup prizeGroup = PRIZE_GROUPS[(int)prize];

        // Ends DelayedEnable or any other running coroutine on this panel before the reveal
        // starts.
        StopAllCoroutines();
        if (prize != PrizeType.BUST)
        {
            StartCoroutine(DisplayPrizeIcons(prizeGroup));
        }
        else
        {
            StartCoroutine(DisplayRandomPrizeIcons(prizeGroup));
        }

    }
    public void OnButton_SelectPrizePress()
    {
        animBase.Play("BigRedButton_Press");
    }
    public void OnButton_SelectPrizeRelease()
    {
        animBase.Play("BigRedButton_UnPress");
    }

    public void OnButton_Stats()
    {
        StartCoroutine("StatsToggle");
    }
    public void OnButton_Stats_Press()
    {
        animBase.Play("Monitor_05_Static", PlayMode.StopAll);
    }
    public void OnButton_Stats_Release()
    {
        animBase.Play("Monitor_05_On", PlayMode.StopAll);
    }
    public void OnButton_End_Press()
    {
        animBase.Play("Monitor_06_Static", PlayMode.StopAll);
    }
    public void OnButton_End_Release()
    {
        animBase.Play("Monitor_06_On", PlayMode.StopAll);
    }
    /// <summary>
    /// Opens the leaderboard, and starts user authentication instead if that call reports failure.
    /// </summary>
    public void OnButton_Rank()
    {
        AudioManager.Instance.PlayUISelectAudio();
        if (!AchievementManager.ShowLeaderboardUI())
        {
            AchievementManager.Instance.AuthenticateUser();
        }
    }
    public void OnButton_RankReset()
    {
        if (!AchievementManager.Instance.ResetAchievements())
        {
            AchievementManager.Instance.AuthenticateUser();
        }
    }
    /// <summary>
    /// Swaps between the minigame and stats pages. The stats button is disabled for the half-second
    /// swap so that a second press cannot start an overlapping toggle, and statsActive flips only
    /// after the swap finishes.
    /// </summary>
    private IEnumerator StatsToggle()
    {
        buttonStats.collider.enabled = false;
        if (statsActive)
        {
            AudioManager.Instance.PlayUIBackAudio();
            statsObjects.SetActive(false);
            animBase.Play("Stats_Swap", PlayMode.StopAll);
            yield return new WaitForSeconds(0.5f);

            AnalyticsManager.EndTimedEvent("Endgame Stats");
            labelButton.text = Localization.Localize("StatsButton");
            minigameObjects.SetActive(true);
            // Before any prize is drawn, currentPrize keeps its default POINTS_MINION, so the
            // green state is shown.
            animBase.Play(currentPrize != PrizeType.BUST ? "Minigame_Green" : "Minigame_Red", PlayMode.StopAll);
        }
        else
        {
            AudioManager.Instance.PlayUISelectAudio();
            minigameObjects.SetActive(false);
            animBase.Play("Minigame_Swap", PlayMode.StopAll);
            yield return new WaitForSeconds(0.5f);

            AnalyticsManager.LogTimedEvent("Endgame Stats");
            labelButton.text = Localization.Localize("PrizeButton");
            statsObjects.SetActive(true);
        }
        buttonStats.collider.enabled = true;
        statsActive = !statsActive;
    }
    /// <summary>
    /// Draws three slot indices biased towards repeats and reveals one every 0.6 seconds on
    /// monitors 02 to 04, then collects the prize.
    /// </summary>
    private IEnumerator DisplayPrizeIcons(PrizeGroup prize)
    {
        int count = 0;

        int i = 0;
        int[] groupIndex = new int[3];
        List<int> valueChances = new List<int>();
        for (i = 0; i < prize.Size; i++)
        {
            valueChances.Add(i);
        }

        // Each pick is appended twice more, which makes repeats likelier. With Size 3 the pool
        // starts as [0,1,2]; picking 1 makes it [0,1,2,1,1], so the next pick is 1 with a chance
        // of 3/5. A Size 1 group always yields index 0.
        for (i = 0; i < groupIndex.Length; i++)
        {
            int rand = valueChances[Random.Range(0, valueChances.Count)];
            valueChances.Add(rand);
            valueChances.Add(rand);

            groupIndex[i] = rand;
        }

        while (count < 3)
        {
            // A count of 0 to 2 maps to the animation names Monitor_02 to Monitor_04.
            animBase.Play("Monitor_0" + (count + 2) + "_Static");
            yield return new WaitForSeconds(0.6f);
            animBase.Play("Monitor_0" + (count + 2) + "_Green");

            UISprite sprite = spritePrizes[count];
            sprite.spriteName = prize.Icons[groupIndex[count]];
            sprite.MakePixelPerfect();
            sprite.alpha = 1;

            count++;
            AudioManager.Instance.PlayUIMiniGameStopAudio();
        }

        CollectPrize(prize, groupIndex);
        AudioManager.Instance.PlayUIMiniGameWinAudio();
    }
    /// <summary>
    /// Shows three icons for a lost draw. Random.Range(0, Count - 1) with ints returns 0 to 4 here.
    /// The first two slots each keep the previous group or reroll with even odds. The third rerolls
    /// until it differs from the second, so the three never all match.
    /// </summary>
    private IEnumerator DisplayRandomPrizeIcons(PrizeGroup prize)
    {
        int count = 0;

        int rand = Random.Range(0, PRIZE_GROUPS.Count - 1);
        while (count < 3)
        {
            animBase.Play("Monitor_0" + (count + 2) + "_Static");
            yield return new WaitForSeconds(0.6f);
            UISprite sprite = spritePrizes[count];

            if (count < 2)
            {
                bool samePrize = Random.Range(0, 2) == 1;
                rand = samePrize ? rand : Random.Range(0, PRIZE_GROUPS.Count - 1);
            }
            else
            {
                int newRand = -1;
                do { newRand = Random.Range(0, PRIZE_GROUPS.Count - 1); } while (newRand == rand && newRand != (int)PrizeType.BUST);
                rand = newRand;
            }

            animBase.Play("Monitor_0" + (count + 2) + (rand != (int)PrizeType.BUST ? "_Green" : "_Red"));

            sprite.spriteName = PRIZE_GROUPS[rand].RandomIcon;
            sprite.MakePixelPerfect();
            sprite.alpha = 1;

            count++;
            AudioManager.Instance.PlayUIMiniGameStopAudio();
        }

        animBase.Play("Flashing_Red");
        labelInfo.text = Localization.Localize("PrizeBust");
        StartCoroutine("DisplayEndgame");

		AudioManager.Instance.PlayUIMiniGameLoseAudio();
    }
    /// <summary>
    /// Applies the prize from the three drawn indices and shows its text. Point and multiplier
    /// prizes use the integer average of the three slot values: indices 0,1,2 of {1,3,5} give 9/3 =
    /// 3, while 0,0,1 give 5/3 = 1.
    /// </summary>
    private void CollectPrize(PrizeGroup prize, int[] groupIndex)
    {
        string prizeString = string.Empty;
        int val = 0;
        int score = 0;

        switch (prize.Type)
        {
            case PrizeType.POINTS_MINION:
                for (int i = 0; i < 3; i++)
                {
                    val += prize.Values[groupIndex[i]];
                }
                val /= 3;
                // With val 3 and a multiplier of 2 this gives 3 * 25 * 12 = 900 points. The enemy
                // case uses 1000 instead of 25, giving 36,000.
                score = val * 25 * (ScoreManager.Multiplier + 10);
                prizeString = string.Format("{0:n0}", score) + " " + Localization.Localize("PrizePoints");

                ScoreManager.Instance.AddScore(score);
                break;
            case PrizeType.POINTS_ENEMY:
                for (int i = 0; i < 3; i++)
                {
                    val += prize.Values[groupIndex[i]];
                }
                val /= 3;
                score = val * 1000 * (ScoreManager.Multiplier + 10);
                
                prizeString = string.Format("{0:n0}", score) + " " + Localization.Localize("PrizePoints");
                ScoreManager.Instance.AddScore(score);
                break;
            case PrizeType.MULTIPLIER:
                for (int i = 0; i < 3; i++)
                {
                    val += prize.Values[groupIndex[i]];
                }
                val /= 3;
                ScoreManager.Instance.AddMultiplier(val);
                prizeString = "x" + val.ToString() + " " + Localization.Localize("PrizeMultiplier");

                break;
            case PrizeType.RETRY:
                // A retry prize ignores the drawn values and always grants 3.
                val = 3;
                ScoreManager.Instance.AddRetry(val);
                prizeString = "+" + val.ToString() + " " + Localization.Localize("PrizeHammers");
                break;
            case PrizeType.REVIVE:
                GameManager.Instance.AttemptGameReset(GameManager.GameState.REVIVE);
                prizeString = Localization.Localize("PrizeRevive");
                break;
        }

        animBase.Play("Flashing_Green");
        labelInfo.text = prizeString;
        prizeVFX.Play();

        // A revive skips DisplayEndgame, so this path neither ends the room nor saves stats; it
        // only shows the minigame info.
        if (prize.Type != PrizeType.REVIVE)
        {
            StartCoroutine("DisplayEndgame");
        }
        else
        {
            UIManager.Instance.ShowMinigameInfo(currentPrize);
        }
    }
    /// <summary>
    /// Shared ending for every outcome except a revive. After the lower monitor's 0.75-second entry
    /// it ends the room, saves stats and only then shows the endgame controls.
    /// </summary>
    private IEnumerator DisplayEndgame()
    {
        animBase.Play("LowerMonitor_Entry");
        UIManager.Instance.ShowMinigameInfo(currentPrize);

        yield return new WaitForSeconds(0.75f);

        RoomManager.Instance.EndRoom();
        ScoreManager.Instance.SaveStats();
        endgameObjects.SetActive(true);
    }
    /// <summary>
    /// Fills the four labels and builds a pie chart from the circle sprites. Each fill is that
    /// stat's share of the total score, and each circle is rotated past the shares drawn before it
    /// so the segments sit end to end.
    /// </summary>
    private void SetStats()
    {
        float pellets, enemies, chasers, rooms;
        float totalRot = 0;
        float offset = 0;

        float totalScore = ScoreManager.Score;
        ScoreManager.Instance.GetScoreStats(out pellets, out enemies, out chasers, out rooms);

        labelPellets.text = string.Format("{0:n0}", (int)pellets);
        labelEnemies.text = string.Format("{0:n0}", (int)enemies);
        labelChasers.text = string.Format("{0:n0}", (int)chasers);
        labelRooms.text = string.Format("{0:n0}", (int)rooms);

        if (totalScore > 0)
        {
            circlePellets.fillAmount = pellets / totalScore;
            totalRot = (pellets / totalScore) * 360;
            // Example: pellets at half the score fill 0.5 and rotate to 360 - 180 = 180; enemies
            // at a quarter then fill 0.25 and rotate to 360 - (90 + 180) = 90.
            circlePellets.cachedTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, 360 - (totalRot + offset)));
            offset += totalRot;

            circleEnemies.fillAmount = enemies / totalScore;
            totalRot = (enemies / totalScore) * 360;
            circleEnemies.cachedTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, 360 - (totalRot + offset)));
            offset += totalRot;

            circleChasers.fillAmount = chasers / totalScore;
            totalRot = (chasers / totalScore) * 360;
            circleChasers.cachedTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, 360 - (totalRot + offset)));
            offset += totalRot;

            circleRooms.fillAmount = rooms / totalScore;
            totalRot = (rooms / totalScore) * 360;
            circleRooms.cachedTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, 360 - (totalRot + offset)));
            offset += totalRot;
        }
        else
        {
            // With no score, the rooms circle is drawn full and the others empty, so no share is
            // divided by zero.
            circleRooms.fillAmount = 1;
            circleEnemies.fillAmount = 0;
            circleChasers.fillAmount = 0;
            circlePellets.fillAmount = 0;
        }
    }
    /// <summary>
    /// Closes the stats timed event if the panel is destroyed while the stats page is showing.
    /// </summary>
    private void OnDestroy()
    {
        if (this.gameObject.activeSelf && statsActive)
        {
            AnalyticsManager.EndTimedEvent("Endgame Stats");
        }
    }
}
