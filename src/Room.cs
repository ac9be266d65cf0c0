/*
 * Forwards room events to its pattern manager and scenery manager and counts how many times the
 * room has been entered.
 */
using UnityEngine;

public class Room : MonoBehaviour
{
	public enum RoomType
	{
		NORMAL,
        FAST,
        CHASER,
		ALL
	}
	
	public RoomType			roomType;

	public PatternManager	patternManager;

    public EnviroManager    enviroManager;

    private int _count;
    public int RoomCount
    {
        get { return _count; }
        set { _count = value; }
    }

    public void EnterRoom(bool power, bool startPattern = true)
	{	
		// The count goes up on every entry, including entries made without starting patterns.
		_count++;

        if (startPattern)
        {
            patternManager.StartPattern();
        }

        enviroManager.RoomEnter(power);
	}

	public void PauseRoom(bool pause)
	{
		patternManager.Pause(pause);
        enviroManager.Pause(pause);
	}

    public void CompleteRoom(bool power)
    {
        enviroManager.RoomComplete(power);
    }
	
	/// <summary>
	/// The int becomes the pulse animation speed; RoomManager passes 1 to restore normal pace.
	/// </summary>
	public void ResetRoom(int speed)
	{		
		patternManager.Reset();
        enviroManager.RoomSpeed(speed);
	}

    public void ExitRoom()
    {
        enviroManager.RoomExit();
    }
}
