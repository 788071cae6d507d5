/*
 * Drives the local player from the menus into a match and turns keyboard axes into throttled
 * movement updates. Every Send method hands its data to the local character through userCharacter,
 * and sends it through the script interface only while a room is connected. Game data is the
 * exception: it is never applied locally.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UserInterface : MonoBehaviour
{
    [Header("ONLINE SETTINGS")]
    [Range(0,120)] public float[] skillTime = { 1.47f, 7f, 12f, 24f, 49f };
    public int minionsPerChar = 2;

    public GameState enums;
    [Header("CAMERA SETTINGS")]
    public bool freeCam;

    /// <summary>
    /// Null means no hero is controlled: Update does nothing and the Send methods apply nothing
    /// locally.
    /// </summary>
    [HideInInspector] public UserCharacter userCharacter;
	[Range(1, 7), Header("CONTROL SETTINGS")]
    public float elasticity = 3;
    [Range(0.2f, 1.2f)]
    public float castMaxDistance = 0.7f;
    [Range(1, 30)]
    public int castPerSec = 7;
    [Range(1, 7)]
    public int smoothPerSec = 3;
    /// <summary>
    /// Rebuilt from the axes once per frame; x maps to world x and y to world z.
    /// </summary>
    [HideInInspector] public Vector2 direction = new Vector2();
    public Vector2 xPosClamp = new Vector2(-9, 12);
    public Vector2 zPosClamp = new Vector2(-37.5f, 30.5f);
    [Range(1, 12)]
    public float moveSpeed = 7;
    [Range(7, 27)]
    public float scrollSpeed = 17;
    private float castTime;
    /// <summary>
    /// Makes the idle update go out once per stop, not on every tick with no input.
    /// </summary>
    private bool moving;

    private void Awake()
	{
        // Spawns the menu characters, then shows the menu display.
        CustomRefereces.Access.characterSpawner.InitializeCharacters();
        CustomRefereces.Access.SelectMainDisplay("MenuDisplay").SetActive(true);
    }

    /// <summary>
    /// The local player's movement input becomes movement data castPerSec times a second: while
    /// moving, a destination elasticity ahead with the cast marker castMaxDistance ahead; on
    /// stopping, one idle update facing the Forward child, where the hero comes to a halt. Nothing is
    /// sent while the hero attacks, as the hero ignores moves then.
    /// </summary>
    private void Update()
    {
        if (userCharacter == null || userCharacter.isAttacking) return;
        direction = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
        castTime += Time.deltaTime;
        // With castPerSec 7 the interval is about 0.143 s; resetting to 0 drops any overshoot, so
        // the real rate is a little lower.
        if (castTime < 1.0f / castPerSec) return;
        castTime = 0;

        // Normalizing gives equal reach on diagonals: direction (1,0) from (2,0,5) with elasticity
        // 3 targets (5,0,5) and puts the marker at (2.7,0,5).
        Vector3 ahead = new Vector3(direction.x, 0, direction.y).normalized;
        Vector3 position = userCharacter.transform.position;
        // Any nonzero axis value counts as moving.
        if (direction.magnitude > 0)
        {
            moving = true;
            SendMovementData(false, position + ahead * elasticity, position + ahead * castMaxDistance);
        }
        else if (moving)
        {
            moving = false;
            SendMovementData(true, userCharacter.forwardObject.position, userCharacter.navAgent.destination);
        }
    }

    public void StartCharSelect()
    {
        // Clears the menu characters before the select display opens.
        CustomRefereces.Access.characterSpawner.DeleteAllCharacters();
        CustomRefereces.Access.SelectMainDisplay("SelectDisplay").SetActive(true);
    }

    public void StartGameMatch(bool confirm)
    {
        // True hands off to SelectedCharacter; false rebuilds the menu scene, resets the camera
        // rig to the origin and switches back to the menu camera.
        if (confirm) CustomRefereces.Access.SelectedCharacter();
        else
        {
            CustomRefereces.Access.characterSpawner.DeleteAllCharacters();
            CustomRefereces.Access.characterSpawner.InitializeCharacters();
            CustomRefereces.Access.customCameras.transform.position = Vector3.zero;
            CustomRefereces.Access.customCameras.SwitchCamera("MenuCamera");
            CustomRefereces.Access.SelectMainDisplay("MenuDisplay").SetActive(true);
        }
    }

    public void SendHumanMessage(string message) 
    {
        if (CustomRealTimeMP.Access.isRoomConnected && userCharacter != null)
        {
            // The "Human" tag is the first element of what is sent.
            string[] messages = { "Human", message };
            CustomRefereces.Access.scriptInterface.RealTime_SendMessageUpdates(messages);
        }
    }
	
    public void SendGameData(string[] gameData)
    {
        // Sent only, never applied locally, and dropped when no room is connected.
        if (CustomRealTimeMP.Access.isRoomConnected)
            CustomRefereces.Access.scriptInterface.RealTime_SendGameUpdates(gameData);
    }
	
    /// <summary>
    /// The parameter named direction holds a world point from Update and hides the field of the
    /// same name.
    /// </summary>
    public void SendMovementData(bool onIdle, Vector3 direction, Vector3 positions)
    {
        if (CustomRealTimeMP.Access.isRoomConnected)
        {
            if (userCharacter != null)
            {
                // The local hero applies the data before it is sent, so it reacts without waiting
                // for the network.
                userCharacter.ReceivedMovementData(onIdle, direction, positions);

                // Seven strings: the idle flag, then x, y and z of each vector.
                string[] movementData = 
                {
                    Convert.ToString(onIdle),
                    Convert.ToString(direction.x),
                    Convert.ToString(direction.y),
                    Convert.ToString(direction.z),
                    Convert.ToString(positions.x),
                    Convert.ToString(positions.y),
                    Convert.ToString(positions.z)
                };
                
                CustomRefereces.Access.scriptInterface.RealTime_SendMovementUpdates(movementData);
            }
        }
        else
        {
            if (userCharacter != null)
                userCharacter.ReceivedMovementData(onIdle, direction, positions);
        }
    }

    /// <summary>
    /// The same local-then-send order as movement, with the action strings passed through
    /// unchanged.
    /// </summary>
    public void SendActiontData(string[] actions)
    {
        if (CustomRealTimeMP.Access.isRoomConnected)
        {
            if (userCharacter != null)
            {
                userCharacter.ReceivedActionData(actions);
                CustomRefereces.Access.scriptInterface.RealTime_SendActionsUpdates(actions);
            }
        }
        else
        {
            if (userCharacter != null)
                userCharacter.ReceivedActionData(actions);
        }
    }

    public void SendRevivedData(string[] revived)
    {
        if (CustomRealTimeMP.Access.isRoomConnected)
        {
            if (userCharacter != null)
            {
                userCharacter.userDataStorage.ReceivedRevivedData(revived);
                // Revived data goes out on the game-updates call, not a separate channel.
                CustomRefereces.Access.scriptInterface.RealTime_SendGameUpdates(revived);
            }
        }
        else
        {
            if (userCharacter != null)
                userCharacter.userDataStorage.ReceivedRevivedData(revived);
        }
    }
}
