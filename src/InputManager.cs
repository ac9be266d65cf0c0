/*
 * Turns a single tap or click into game messages. Update reads input only in MENU, GAME and
 * RESPAWN, and reads none while an ad is showing. A raycast against the tap layers decides the
 * action. In GAME, a hit on a door sends an exit attempt and moves the target to the door; any
 * other hit moves the target and cancels an exit request if one was made. In RESPAWN, any hit asks
 * the swarm to respawn.
 */
using UnityEngine;
using Welderix.Util;

public class InputManager : MonoBehaviour
{
    #region Messages
    /// <summary>
    /// Building this message also plays the target-placed sound, so each tap in GAME gives one
    /// sound.
    /// </summary>
    public class TargetChangeMessage : Message
    {
        public Vector3 TargetPos;
        public TargetChangeMessage(Vector3 pos)
        {
            TargetPos = pos;
            AudioManager.Instance.PlayGlobberTargetPlacedAudio();
        }
    }
    public class RoomExitAttemptMessage : Message
    {
        public bool Exit;
        public Door ExitDoor;
        public RoomExitAttemptMessage(bool exit, Door door = null)
        {
            Exit = exit;
            ExitDoor = door;
        }
    }
    #endregion

    #region Constants
    /// <summary>
    /// Layers 14 and 15, that is 16384 + 32768 = 49152; a hit on layer 15 is treated as a door
    /// below.
    /// </summary>
    private const int LAYERMASK_TAP = (1 << 14) + (1 << 15);
    #endregion

    #region Private Variables
    /// <summary>
    /// True from a door tap until the next non-door tap, so the cancel message is sent only once
    /// per exit attempt.
    /// </summary>
    bool exiting;
    #endregion

    #region Unity Methods
    void Awake()
    {
        Input.multiTouchEnabled = false;
        exiting = false;
    }

    void Update()
    {
        switch (GameManager.State)
        {
            case GameManager.GameState.MENU:
            case GameManager.GameState.GAME:
            case GameManager.GameState.RESPAWN:
                {
                    UpdateInput();
                    break;
                }
        }
    }
    #endregion

    #region Update Methods

    void UpdateInput()
    {
        if (AdManager.AdActive)
        {
            return;
        }

        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
                {
                    if (Input.touchCount > 0)
                    {
                        Touch touch = Input.GetTouch(0);
                        // Only the start of a touch counts, so holding a finger down does not
                        // repeat the action.
                        if (touch.phase == TouchPhase.Began)
                        {
                            AttemptInput(touch.position);
                        }
                    }
                    break;
                }
            default:
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        AttemptInput(Input.mousePosition);
                    }
                    break;
                }
        }

        // Key A forces the swarm into SWARM on any platform, in every state where input is read.
        if (Input.GetKeyDown(KeyCode.A))
        {
            SwarmManager.Instance.ChangeState(SwarmManager.SwarmState.SWARM);
        }
    }

    void AttemptInput(Vector3 pos)
    {
        Ray ray = Camera.main.ScreenPointToRay(pos);
        RaycastHit hit;

        // Attempt to see if we can use this click
        if (Physics.Raycast(ray, out hit, 1000f, LAYERMASK_TAP))
        {
            // In MENU the raycast still runs, but no case handles the hit.
            switch (GameManager.State)
            {
                case GameManager.GameState.GAME:
                    {
                        // A door is targeted at its transform position rather than at the hit
                        // point.
                        bool isDoor = hit.collider.gameObject.layer == 15;
                        Vector3 hitPos = isDoor ? hit.collider.transform.position : hit.point;

                        if (isDoor)
                        {
                            MessageRouter.Instance.SendMessage(new RoomExitAttemptMessage(true, hit.collider.GetComponent<Door>()));
                            exiting = true;
                            
                        }
                        else if (exiting && !isDoor)
                        {
                            MessageRouter.Instance.SendMessage(new RoomExitAttemptMessage(false));
                            exiting = false;
                        }

                        // Sent for door and non-door hits alike, after any exit message.
                        MessageRouter.Instance.SendMessage(new TargetChangeMessage(hitPos));

                        
                        break;
                    }
                case GameManager.GameState.RESPAWN:
                    {
                        SwarmManager.Instance.AttemptRespawn();
                        break;
                    }
            }
        }
    }
    #endregion
}
