// Stand-in for PUN classic's PhotonPlayer, RoomInfo, Room and FriendInfo.
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>A player in a room; PhotonNetwork.player is the local one (ID -1 outside a room).</summary>
public class PhotonPlayer
{
	int actorID = -1;
	string nameField = "";
	public readonly bool isLocal;
	public Hashtable customProperties { get; internal set; }

	public PhotonPlayer(bool isLocal, int actorID, string name)
	{
		this.isLocal = isLocal;
		this.actorID = actorID;
		nameField = name ?? "";
		customProperties = new Hashtable();
	}

	public int ID { get { return actorID; } }
	internal void ChangeLocalID(int id) { actorID = id; }

	public string name
	{
		get { return nameField; }
		set
		{
			if (!isLocal)
			{
				Debug.LogError("Error: Cannot change the name of a remote player!");
				return;
			}
			nameField = value ?? "";
		}
	}

	public bool isMasterClient { get { return PhotonNetwork.masterClient == this; } }

	/// <summary>Merges the string keys in (a null value removes the key) and tells every behaviour.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		customProperties.MergeStringKeys(propertiesToSet);
		PhotonNetwork.SendMonoMessage("OnPhotonPlayerPropertiesChanged", this);
	}

	public static PhotonPlayer Find(int ID)
	{
		foreach (PhotonPlayer p in PhotonNetwork.playerList)
			if (p.ID == ID) return p;
		return null;
	}

	// As PUN: players are equal when their IDs are.
	public override bool Equals(object p)
	{
		PhotonPlayer pp = p as PhotonPlayer;
		return pp != null && GetHashCode() == pp.GetHashCode();
	}
	public override int GetHashCode() { return ID; }

	public override string ToString()
	{
		if (string.IsNullOrEmpty(name)) return string.Format("#{0:00}{1}", ID, isMasterClient ? "(master)" : "");
		return string.Format("'{0}'{1}", name, isMasterClient ? "(master)" : "");
	}
}

/// <summary>A room as the lobby lists it: only the properties named for the lobby.</summary>
public class RoomInfo
{
	protected string nameField;
	protected Hashtable customPropertiesField = new Hashtable();
	internal int players;
	internal int maxPlayersField;
	internal bool open = true, visible = true;

	internal RoomInfo(string roomName, Hashtable properties)
	{
		nameField = roomName;
		customPropertiesField.MergeStringKeys(properties);
	}

	public string name { get { return nameField; } }
	public Hashtable customProperties { get { return customPropertiesField; } }
	public int playerCount { get { return players; } }
	public int maxPlayers { get { return maxPlayersField; } }

	public override string ToString()
	{
		return string.Format("Room: '{0}' visible: {1} open: {2} max: {3} count: {4}\ncustomProps: {5}", name, visible, open, maxPlayers, playerCount, customProperties);
	}
}

/// <summary>The room the local player is in (PhotonNetwork.room), with all its properties.</summary>
public class Room : RoomInfo
{
	internal string[] propsListedInLobby;
	internal int lastActorNr;

	internal Room(string roomName, Hashtable properties, bool isVisible, bool isOpen, int maxPlayers, string[] propsToListInLobby)
		: base(roomName, properties)
	{
		visible = isVisible;
		open = isOpen;
		maxPlayersField = maxPlayers;
		propsListedInLobby = propsToListInLobby ?? new string[0];
	}

	/// <summary>Merges the string keys in (a null value removes the key).</summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		customPropertiesField.MergeStringKeys(propertiesToSet);
	}

	/// <summary>What the lobby shows of this room.</summary>
	internal RoomInfo Listed()
	{
		Hashtable shown = new Hashtable();
		foreach (string key in propsListedInLobby)
			if (customPropertiesField.ContainsKey(key)) shown[key] = customPropertiesField[key];
		RoomInfo info = new RoomInfo(name, shown);
		info.players = players;
		info.maxPlayersField = maxPlayersField;
		info.open = open;
		info.visible = visible;
		return info;
	}
}

/// <summary>The answer of PhotonNetwork.FindFriends for one name.</summary>
public class FriendInfo
{
	public string Name { get; internal set; }
	public bool IsOnline { get; internal set; }
	public string Room { get; internal set; }
	public bool IsInRoom { get { return IsOnline && !string.IsNullOrEmpty(Room); } }

	public override string ToString()
	{
		return string.Format("{0}\t is: {1}", Name, !IsOnline ? "offline" : IsInRoom ? "playing" : "on master");
	}
}
