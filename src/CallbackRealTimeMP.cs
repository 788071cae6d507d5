/*
 * Handles Google Play Games real-time multiplayer events for the demo: invitations, room setup
 * progress, connection results, peers joining or leaving, and incoming game messages. The single
 * instance keeps no state of its own. Each handler reaches the shared ScriptInterface and server
 * interface through CustomRefereces. It forwards room and participant changes to the server
 * interface and writes a line to the debug display.
 */
using GooglePlayGames;
using System;
using System.Linq;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

#region Class : CallbackRealTimeMP
public class CallbackRealTimeMP
{
    private CallbackRealTimeMP(){
        
    }
    private static CallbackRealTimeMP access = null;
    // STATIC PROPERTIES
    public static CallbackRealTimeMP Access
    {
        get
        {
            if (access == null)
            {
                access = new CallbackRealTimeMP();
            }
            return access;
        }
    }
	/// <summary>
	/// Reads the ScriptInterface from CustomRefereces on every call instead of caching it in a
	/// field.
	/// </summary>
	private void UpdateDebugMessage(string newMessage)
    {
        CustomRefereces.Access.scriptInterface.UpdateDebugMessage(newMessage);
    }
    public void ShowAutoInvitesAccept(Invitation invites)
    {
    }

    /// <summary>
    /// Activates InvitesDisplay, then writes the inviter's display name into its Content/Message
    /// text; that child path must exist under the display.
    /// </summary>
    public void ShowManualInvitesAccept(Invitation invites)
    {
        CustomRefereces.Access.SelectMainDisplay("InvitesDisplay").SetActive(true);
        CustomRefereces.Access.SelectMainDisplay("InvitesDisplay").transform.Find("Content").Find("Message").GetComponent<Text>().text = "YOU HAD BEEN INVITED TO A MATCH \nWITH " + invites.Inviter.DisplayName;
    }

    public void HideManualInvitation()
    {
        CustomRefereces.Access.SelectMainDisplay("InvitesDisplay").SetActive(false);
    }

    /// <summary>
    /// The defaultWaitingUI flag picks either the built-in Play Games waiting room or the server
    /// interface's custom one.
    /// </summary>
    public void OnSetupRoomProgress()
    {
        if(CustomRefereces.Access.scriptInterface.defaultWaitingUI)
        {
            PlayGamesPlatform.Instance.RealTime.ShowWaitingRoomUI();
            UpdateDebugMessage("Showing DEFAULT waiting UI! Please wait...");
        }else{
            CustomRefereces.Access.serverInterface.ShowCustomWaitingUI();
            UpdateDebugMessage("Showing CUSTOM waiting UI! Please wait...");
        }
    }

    /// <summary>
    /// On success, the server interface is told the match started before the per-participant log
    /// lines are written. On failure, only OnMatchFailed is called and one failure line is logged.
    /// </summary>
    public void OnRoomConnected(bool success, List<Participant> connectedParticipants)
    {
        if(success){
            CustomRefereces.Access.serverInterface.OnMatchStarted(connectedParticipants);
            for (int i=0; i<connectedParticipants.Count; i++){
                if(connectedParticipants[i].ParticipantId.Contains(CustomRealTimeMP.Access.GetParticipantSelf().ParticipantId)){
                    UpdateDebugMessage(connectedParticipants[i].DisplayName + " is connected to the room!");
                }else{
                    UpdateDebugMessage(connectedParticipants[i].DisplayName + " is connected to the room!");
                }
            }
        }else{
            CustomRefereces.Access.serverInterface.OnMatchFailed();
            UpdateDebugMessage("Failed connecting to the room!");
        }
    }

    public void OnLeftRoom()
    {
        CustomRefereces.Access.serverInterface.OnMatchFinished();
        UpdateDebugMessage("You left the room!");
    }

    /// <summary>
    /// Only logs; unlike OnPeerDisconnected, the server interface is not told.
    /// </summary>
    public void OnParticipantLeft(Participant participant)
    {
        UpdateDebugMessage(participant.DisplayName + " had declined your invitation!");
    }

    /// <summary>
    /// Both peer handlers pass the whole list through unchanged, so the server interface decides
    /// how to add or remove each participant.
    /// </summary>
    public void OnPeerConnected(List<Participant> newParticipants)
    {
        CustomRefereces.Access.serverInterface.ConnectParticipant(newParticipants);
    }

    public void OnPeerDisconnected(List<Participant> removedParticipants)
    {
        CustomRefereces.Access.serverInterface.DisconnectParticipant(removedParticipants);
    }

    /// <summary>
    /// generalUpdates[0] is a tag matched with Contains, and each tag check stands alone. Logging
    /// happens only for a primary message. SpawnMinion and EneAct need at least three entries and
    /// EneMove needs five, e.g. ["EneMove","Orc","1","2","3"] logs "&lt;sender&gt; = Orc Move:
    /// 1/2/3".
    /// </summary>
    public void ReceivedGameUpdates(bool isMessage, bool isPrimary, Participant senderInfo, string[] generalUpdates)
    {
        if(isMessage && isPrimary){
            if(generalUpdates[0].Contains("SpawnMinion")){
                UpdateDebugMessage(senderInfo.DisplayName + " = " + generalUpdates[1]
                                    + " Team: " + generalUpdates[2]);
            }if(generalUpdates[0].Contains("EneAct")){
                UpdateDebugMessage(senderInfo.DisplayName + " = " + generalUpdates[1]
                                   + " Act: " + generalUpdates[2]);
            }if(generalUpdates[0].Contains("EneMove")){
                UpdateDebugMessage(senderInfo.DisplayName + " = " + generalUpdates[1]
                                   + " Move: " + generalUpdates[2]
                                   + "/" + generalUpdates[3]
                                   + "/" + generalUpdates[4]);
            }
        }
        //Send the data received to the Server Interface to process the registered controller.
        CustomRefereces.Access.serverInterface.ReceivedGeneralUpdates(isMessage, isPrimary, senderInfo, generalUpdates);
    }
}
#endregion Class : Realtime Multiplayer
