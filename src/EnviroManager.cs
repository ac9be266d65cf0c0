/*
 * Drives one room's scenery by choosing which of three floor renderers is shown and playing power
 * and pulse animations on the tube animations. Animation speed is tied to the score multiplier.
 * Start caches each tube's animation states once, so later calls can set their speed directly. The
 * room calls RoomEnter on entry, RoomPower when power toggles, RoomComplete when cleared,
 * RoomSpeed on speed changes and RoomExit on leaving.
 */
using UnityEngine;

public class EnviroManager : MonoBehaviour
{
	private const string ANIM_PULSE = "Pulse";
	private const string ANIM_POWER_ON = "Power_On";
	private const string ANIM_POWER_OFF = "Power_Off";
	private const float SPEED_ANIM_INCREASE = 0.075f;

    public SmoothMoves.BoneAnimation[] pacingTubes;
    public SmoothMoves.BoneAnimation[] pacingObjects;
    public Renderer floorLight;
    public Renderer floorDark;
    public Renderer floorExit;

    private bool isPaused = false;
    /// <summary>
    /// These arrays run parallel to pacingTubes: index i holds tube i's state of that name, filled
    /// once in Start.
    /// </summary>
    private SmoothMoves.AnimationStateSM[] animStatesPulse;
    private SmoothMoves.AnimationStateSM[] animStatesOn;
    private SmoothMoves.AnimationStateSM[] animStatesOff;
    private float currentSpeed = 1.0f;
	
	private void Start()
	{
        //Initialize animations for faster access later
        if (pacingTubes != null)
        {
            animStatesPulse = new SmoothMoves.AnimationStateSM[pacingTubes.Length];
            animStatesOn = new SmoothMoves.AnimationStateSM[pacingTubes.Length];
            animStatesOff = new SmoothMoves.AnimationStateSM[pacingTubes.Length];

            for (int i = 0; i < pacingTubes.Length; i++)
            {
                animStatesPulse[i] = pacingTubes[i][ANIM_PULSE];
                animStatesOn[i] = pacingTubes[i][ANIM_POWER_ON];
                animStatesOff[i] = pacingTubes[i][ANIM_POWER_OFF];
            }
        }
	}

    /// <summary>
    /// The light floor shows when unpowered and the dark floor when powered, and the exit floor is
    /// hidden until the room is cleared.
    /// </summary>
    public void RoomEnter(bool power)
	{
        floorLight.enabled = (!power);
        floorDark.enabled = (power);
        floorExit.enabled = false;

        // The multiplier is capped at 50, so speed ranges from 1.0 up to 1 + 50 × 0.075 = 4.75; a
        // multiplier of 10 gives 1.75.
        if (ScoreManager.Multiplier <= 50)
        {
            currentSpeed = 1.0f + (ScoreManager.Multiplier * SPEED_ANIM_INCREASE);
        }
        else
        {
            currentSpeed = 1.0f + (50 * SPEED_ANIM_INCREASE);
        }

        //Play animations continue on
        for (int i = 0; i < pacingTubes.Length; i++)
        {
            // The power clip chosen by the flag stops others on its layer before the pulse starts.
            // All three cached states then get the same speed, so a later power switch keeps the
            // pace.
            pacingTubes[i].Play(power ? ANIM_POWER_ON : ANIM_POWER_OFF, PlayMode.StopSameLayer);
            pacingTubes[i].Play(ANIM_PULSE);

            animStatesPulse[i].speed = currentSpeed;
            animStatesOn[i].speed = currentSpeed;
            animStatesOff[i].speed = currentSpeed;
        }
	}

    public void RoomComplete(bool power)
    {
        floorDark.enabled = (power);
        floorExit.enabled = (!power);
        floorLight.enabled = (false);
    }

    /// <summary>
    /// Only the pulse state's speed changes here; the power on and off states keep whatever
    /// RoomEnter last gave them.
    /// </summary>
    public void RoomSpeed(float speed)
    {
        currentSpeed = speed;

        for (int i = 0; i < pacingTubes.Length; i++)
        {
            animStatesPulse[i].speed = currentSpeed;
        }
    }

    public void Pause(bool pause)
    {
        isPaused = pause;

        for (int i = 0; i < pacingTubes.Length; i++)
        {
            pacingTubes[i].animation.enabled = !pause;
        }
    }

    public void RoomExit()
    {
        for (int i = 0; i < pacingTubes.Length; i++)
        {
            pacingTubes[i].Stop();
        }
    }

    /// <summary>
    /// Exactly one floor shows: dark when powered, exit when unpowered and complete, light when
    /// unpowered and not yet complete.
    /// </summary>
    public void RoomPower(bool power, bool complete)
    {
        floorDark.enabled = (power);
        floorExit.enabled = (!power && complete);
        floorLight.enabled = (!power && !complete);

        //Play animations continue on
        if (power)
        {
            for (int i = 0; i < pacingTubes.Length; i++)
            {
                pacingTubes[i].Play(ANIM_POWER_ON, PlayMode.StopSameLayer);
            }
        }
        else
        {
            for (int i = 0; i < pacingTubes.Length; i++)
            {
                pacingTubes[i].Play(ANIM_POWER_OFF, PlayMode.StopSameLayer);
            }
        }
    }
}
