// Stand-in for Google Play Games real-time rooms (GooglePlayGames.BasicApi.Multiplayer) between two
// copies of the program. Signed in, a copy joins the "lobby": it connects to 127.0.0.1:GPG_PORT (default
// 47800) or, if nothing listens there, listens and takes the first copy that connects; it joins again
// when the link is lost. Listener and delegate calls run on the main thread (PlayGamesDispatcher).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Participant
	{
		public Participant(string participantId, string displayName) { ParticipantId = participantId; DisplayName = displayName; }
		public readonly string ParticipantId, DisplayName;
	}

	public class Invitation
	{
		internal Invitation(string invitationId, Participant inviter) { InvitationId = invitationId; Inviter = inviter; }
		public readonly string InvitationId;
		public readonly Participant Inviter;
	}

	public interface RealTimeMultiplayerListener
	{
		void OnRoomSetupProgress(float percent);
		void OnRoomConnected(bool success);
		void OnLeftRoom();
		void OnParticipantLeft(Participant participant);
		void OnPeersConnected(string[] participantIds);
		void OnPeersDisconnected(string[] participantIds);
		void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
	}

	public interface IRealTimeMultiplayerClient
	{
		void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
		void CreateWithInvitationScreen(uint minOpponents, uint maxOppponents, uint variant, RealTimeMultiplayerListener listener);
		void ShowWaitingRoomUI();
		void AcceptFromInbox(RealTimeMultiplayerListener listener);
		void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener);
		void DeclineInvitation(string invitationId);
		void SendMessageToAll(bool reliable, byte[] data);
		void LeaveRoom();
		List<Participant> GetConnectedParticipants();
		Participant GetSelf();
		Participant GetParticipant(string participantId);
		bool IsRoomConnected();
	}
}

namespace GooglePlayGames
{
	// A call that throws leaves the rest of the queue for the next frame.
	internal class PlayGamesDispatcher : MonoBehaviour
	{
		private static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
		internal static void Post(Action action) { queue.Enqueue(action); }
		private void Update() { Action action; while (queue.TryDequeue(out action)) action(); }
	}

	internal enum Op : byte { Hello, State, Invite, Accept, Joined, Decline, Leave, Message }

	internal class Frame { public Op Op; public string A; public bool Flag; public byte[] Data; }

	// A lobby connection carrying frames of (op, text, flag, bytes).
	internal class Link
	{
		private readonly TcpClient client;
		private readonly BinaryReader reader;
		private readonly BinaryWriter writer;

		internal Link(TcpClient client)
		{
			this.client = client;
			client.NoDelay = true;
			reader = new BinaryReader(client.GetStream());
			writer = new BinaryWriter(client.GetStream());
		}

		internal void Send(Op op, string a = "", bool flag = false, byte[] data = null)
		{
			data = data ?? new byte[0];
			try { lock (writer) { writer.Write((byte)op); writer.Write(a); writer.Write(flag); writer.Write(data.Length); writer.Write(data); writer.Flush(); } }
			catch (Exception) { Close(); }
		}

		// null once the link is gone.
		internal Frame Read()
		{
			try
			{
				Frame f = new Frame { Op = (Op)reader.ReadByte(), A = reader.ReadString(), Flag = reader.ReadBoolean() };
				int length = reader.ReadInt32();
				f.Data = reader.ReadBytes(length);
				return f.Data.Length == length ? f : null;
			}
			catch (Exception) { return null; }
		}

		internal void Close()
		{
			try { client.Client.Shutdown(SocketShutdown.Both); } catch (Exception) { }
			client.Close();
		}
	}

	// State is used on the main thread only, except generation and listening (under gate).
	internal class LoopbackRealTime : IRealTimeMultiplayerClient
	{
		private enum Room { None, Waiting, Inviting, Joining, Connected }

		private readonly PlayGamesPlatform platform;
		private readonly object gate = new object();
		private volatile int generation;
		private TcpListener listening;
		private Link link;
		private Participant self, peer;
		private string peerState = "", roomInvitation;
		private Room room;
		private bool peerInRoom;
		private int invitationCount;
		private RealTimeMultiplayerListener listener;
		private readonly List<Invitation> invitations = new List<Invitation>();

		internal LoopbackRealTime(PlayGamesPlatform platform) { this.platform = platform; }

		internal void Join(Participant me)
		{
			self = me;
			int port, gen = ++generation;
			if (!int.TryParse(Environment.GetEnvironmentVariable("GPG_PORT"), out port)) port = 47800;
			new Thread(() => LobbyLoop(gen, port)) { IsBackground = true }.Start();
		}

		internal void Quit()
		{
			LeaveRoom();
			lock (gate) { generation++; if (listening != null) listening.Stop(); }
			if (link != null) link.Close();
			link = null; self = peer = null; peerState = "";
			invitations.Clear();
		}

		private void LobbyLoop(int gen, int port)
		{
			while (gen == generation)
			{
				TcpClient client = ConnectOrListen(gen, port);
				if (client == null) { Thread.Sleep(200); continue; }
				Link l = new Link(client);
				PlayGamesDispatcher.Post(() => OnLinked(l, gen));
				for (Frame f = l.Read(); f != null; f = l.Read()) { Frame frame = f; PlayGamesDispatcher.Post(() => OnFrame(l, frame)); }
				l.Close();
				PlayGamesDispatcher.Post(() => OnLost(l));
			}
		}

		private TcpClient ConnectOrListen(int gen, int port)
		{
			TcpClient client = new TcpClient();
			try { client.Connect(IPAddress.Loopback, port); return client; }
			catch (SocketException) { client.Close(); }
			TcpListener l = new TcpListener(IPAddress.Loopback, port);
			try
			{
				l.Start();
				lock (gate) { if (gen != generation) return null; listening = l; }
				return l.AcceptTcpClient();
			}
			catch (Exception) { return null; }
			finally { l.Stop(); lock (gate) { if (listening == l) listening = null; } }
		}

		private void OnLinked(Link l, int gen)
		{
			if (gen != generation || self == null) { l.Close(); return; }
			link = l;
			l.Send(Op.Hello, self.ParticipantId, false, Encoding.UTF8.GetBytes(self.DisplayName));
		}

		private void OnLost(Link l)
		{
			if (l != link) return;
			Participant gone = peer;
			link = null; peer = null; peerState = "";
			invitations.Clear();
			if (gone == null) return;
			Debug.Log("[Play Games] " + gone.DisplayName + " left the lobby");
			if (room == Room.Connected && peerInRoom) { peerInRoom = false; listener.OnPeersDisconnected(new[] { gone.ParticipantId }); }
			else if (room == Room.Inviting || room == Room.Joining) { room = Room.None; listener.OnRoomConnected(false); }
		}

		private void OnFrame(Link l, Frame f)
		{
			if (l != link || (peer == null && f.Op != Op.Hello)) return;
			bool mine = f.A == roomInvitation;
			switch (f.Op)
			{
				case Op.Hello:
					peer = new Participant(f.A, Encoding.UTF8.GetString(f.Data));
					Debug.Log("[Play Games] " + peer.DisplayName + " is in the lobby");
					Announce();
					break;
				case Op.State: peerState = f.A; TryMatch(); break;
				case Op.Invite:
					Invitation invitation = new Invitation(f.A, peer);
					invitations.Add(invitation);
					Debug.Log("[Play Games] " + peer.DisplayName + " invites you to a game");
					if (platform.Config.InvitationDelegate != null) platform.Config.InvitationDelegate(invitation, false);
					break;
				case Op.Accept:
					link.Send(Op.Joined, f.A, mine && room == Room.Inviting);
					if (mine && room == Room.Inviting) Connect(true);
					break;
				case Op.Joined:
					if (!mine || room != Room.Joining) break;
					if (f.Flag) Connect(true);
					else { room = Room.None; listener.OnRoomConnected(false); }
					break;
				case Op.Decline:
					if (!mine || room != Room.Inviting) break;
					SetRoom(Room.None);
					listener.OnParticipantLeft(peer);
					listener.OnRoomConnected(false);
					break;
				case Op.Leave:
					invitations.Clear();
					if (room != Room.Connected || !peerInRoom) break;
					peerInRoom = false;
					Announce();
					listener.OnPeersDisconnected(new[] { peer.ParticipantId });
					break;
				case Op.Message: if (room == Room.Connected && peerInRoom) listener.OnRealTimeMessageReceived(f.Flag, peer.ParticipantId, f.Data); break;
			}
		}

		// Tells the peer if this copy takes a quick game: "waiting", "open" (a room that lost its peer) or "".
		private void Announce()
		{
			if (link != null) link.Send(Op.State, room == Room.Waiting ? "waiting" : room == Room.Connected && !peerInRoom ? "open" : "");
		}

		private void SetRoom(Room state) { room = state; Announce(); }

		private void Connect(bool newRoom)
		{
			room = Room.Connected;
			peerInRoom = true;
			Announce();
			if (newRoom) listener.OnRoomConnected(true);
			else listener.OnPeersConnected(new[] { peer.ParticipantId });
		}

		private void TryMatch()
		{
			if (peer == null) return;
			if (room == Room.Waiting && peerState != "") Connect(true);
			else if (room == Room.Connected && !peerInRoom && peerState == "waiting") Connect(false);
		}

		// Ends this copy's room without calling its listener.
		private void LeaveQuietly()
		{
			if (room == Room.None) return;
			if (link != null) link.Send(Op.Leave);
			peerInRoom = false;
			SetRoom(Room.None);
		}

		private bool Start(RealTimeMultiplayerListener l, Room state, float progress)
		{
			if (self == null) { l.OnRoomConnected(false); return false; }
			LeaveQuietly();
			listener = l;
			SetRoom(state);
			l.OnRoomSetupProgress(progress);
			return true;
		}

		/// <summary>
		/// The opponent counts and variant are ignored here, unlike Play Games, which uses them to
		/// pick automatch opponents; this stub pairs only with the one lobby peer, once that peer
		/// announces it is waiting or has an open room.
		/// </summary>
		public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
		{
			if (Start(listener, Room.Waiting, 20f)) TryMatch();
		}

		/// <summary>
		/// No player picker is shown, unlike Play Games: the counts and variant are ignored and the
		/// one lobby peer, if any, is invited at once.
		/// </summary>
		public void CreateWithInvitationScreen(uint minOpponents, uint maxOppponents, uint variant, RealTimeMultiplayerListener listener)
		{
			Debug.Log("[Play Games] Invitation screen: " + (peer == null ? "nobody to invite" : "inviting " + peer.DisplayName));
			if (peer == null) { listener.OnRoomConnected(false); return; }
			roomInvitation = "inv_" + self.ParticipantId + "_" + (++invitationCount);
			if (Start(listener, Room.Inviting, 20f)) link.Send(Op.Invite, roomInvitation);
		}

		/// <summary>
		/// Only logs the room state and the lobby peer in this stub; Play Games shows its waiting
		/// room screen instead.
		/// </summary>
		public void ShowWaitingRoomUI()
		{
			Debug.Log("[Play Games] Waiting room: " + room + (peer == null ? ", nobody" : ", " + peer.DisplayName) + " in the lobby");
		}

		/// <summary>
		/// No inbox screen is shown, unlike Play Games, where the user picks an invitation; this
		/// stub accepts the latest invitation received, or reports a failed room when there is
		/// none.
		/// </summary>
		public void AcceptFromInbox(RealTimeMultiplayerListener listener)
		{
			Debug.Log("[Play Games] Invitation inbox:" + string.Concat(invitations.Select(i => " " + i.InvitationId + " from " + i.Inviter.DisplayName + ";")));
			if (invitations.Count == 0) listener.OnRoomConnected(false);
			else AcceptInvitation(invitations[invitations.Count - 1].InvitationId, listener);
		}

		public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener)
		{
			if (invitations.RemoveAll(i => i.InvitationId == invitationId) == 0) { listener.OnRoomConnected(false); return; }
			roomInvitation = invitationId;
			if (Start(listener, Room.Joining, 50f)) link.Send(Op.Accept, invitationId);
		}

		public void DeclineInvitation(string invitationId)
		{
			if (invitations.RemoveAll(i => i.InvitationId == invitationId) > 0) link.Send(Op.Decline, invitationId);
		}

		/// <summary>
		/// Reliable and unreliable messages both go over the one TCP stream in this stub, so
		/// unreliable ones are never lost or reordered, unlike Play Games; outside a connected room
		/// with the peer present the message is dropped without any error.
		/// </summary>
		public void SendMessageToAll(bool reliable, byte[] data)
		{
			if (room == Room.Connected && peerInRoom) link.Send(Op.Message, "", reliable, data);
		}

		public void LeaveRoom()
		{
			if (room == Room.None) return;
			LeaveQuietly();
			listener.OnLeftRoom();
		}

		public List<Participant> GetConnectedParticipants()
		{
			List<Participant> list = new List<Participant>();
			if (room == Room.Connected) list.Add(self);
			if (room == Room.Connected && peerInRoom) list.Add(peer);
			return list.OrderBy(p => p.ParticipantId, StringComparer.Ordinal).ToList();
		}

		public Participant GetSelf() { return self; }

		// Only the participants of the lobby are known.
		public Participant GetParticipant(string participantId)
		{
			return new[] { self, peer }.FirstOrDefault(p => p != null && p.ParticipantId == participantId);
		}

		public bool IsRoomConnected() { return room == Room.Connected; }
	}
}
