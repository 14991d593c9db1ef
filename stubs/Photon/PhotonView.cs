// Stand-in for PUN classic's PhotonView, Photon.MonoBehaviour, PhotonMessageInfo, NetworkingPeer's view list and the GetPhotonView() extension.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Photon
{
	/// <summary>PUN's base behaviour: a MonoBehaviour with a photonView shortcut.</summary>
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return PhotonView.Get(this); } }
	}
}

/// <summary>A networked object's identity: its view ID (owner = viewID / MAX_VIEW_IDS) and its RPCs.</summary>
public class PhotonView : Photon.MonoBehaviour
{
	[SerializeField] int viewIdField;
	[NonSerialized] bool didAwake;

	/// <summary>Setting an ID on an awakened view registers it in networkingPeer.photonViewList.</summary>
	public int viewID
	{
		get { return viewIdField; }
		set
		{
			if (didAwake) PhotonNetwork.networkingPeer.UnregisterPhotonView(this);
			viewIdField = value;
			if (didAwake) PhotonNetwork.networkingPeer.RegisterPhotonView(this);
		}
	}

	public int ownerId { get { return viewIdField / PhotonNetwork.MAX_VIEW_IDS; } }
	public bool isSceneView { get { return ownerId == 0; } }
	public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerId); } }
	public bool isMine { get { return ownerId == PhotonNetwork.player.ID || (isSceneView && PhotonNetwork.isMasterClient); } }

	void Awake()
	{
		PhotonNetwork.networkingPeer.RegisterPhotonView(this);
		didAwake = true;
	}

	void OnDestroy()
	{
		PhotonNetwork.networkingPeer.UnregisterPhotonView(this);
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, target, null, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (targetPlayer == null)
		{
			Debug.LogError("RPC \"" + methodName + "\" has no target player. RPC dropped.");
			return;
		}
		PhotonNetwork.RPC(this, methodName, PhotonTargets.Others, targetPlayer, parameters);
	}

	public static PhotonView Get(Component component) { return component.GetComponent<PhotonView>(); }

	public override string ToString()
	{
		return string.Format("View ({0}){1} on {2}", viewID, isSceneView ? " (scene)" : "", gameObject != null ? gameObject.name : "GO==null");
	}
}

/// <summary>Who sent an RPC and when; appended to an RPC's arguments when its method takes it.</summary>
public class PhotonMessageInfo
{
	public PhotonPlayer sender;
	public PhotonView photonView;
	readonly double stamp;

	public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
	{
		sender = player;
		stamp = timestamp;
		photonView = view;
	}

	public double timestamp { get { return stamp; } }

	public override string ToString() { return string.Format("[PhotonMessageInfo: player='{0}' timestamp={1}]", sender, timestamp); }
}

/// <summary>PUN's networking core, as far as the game reaches into it: the list of known views by ID.</summary>
public class NetworkingPeer
{
	public Dictionary<int, PhotonView> photonViewList = new Dictionary<int, PhotonView>();

	/// <summary>Forgets the view under its current ID (PUN's local clean-up of a view).</summary>
	public void LocalCleanPhotonView(PhotonView view)
	{
		photonViewList.Remove(view.viewID);
	}

	internal void RegisterPhotonView(PhotonView view)
	{
		if (view.viewID != 0) photonViewList[view.viewID] = view;
	}

	internal void UnregisterPhotonView(PhotonView view)
	{
		PhotonView known;
		if (photonViewList.TryGetValue(view.viewID, out known) && ReferenceEquals(known, view)) photonViewList.Remove(view.viewID);
	}

	/// <summary>After a level load, views destroyed with the old scene leave the list.</summary>
	internal void NewSceneLoaded()
	{
		foreach (KeyValuePair<int, PhotonView> kv in new List<KeyValuePair<int, PhotonView>>(photonViewList))
			if (kv.Value == null) photonViewList.Remove(kv.Key);
	}
}

/// <summary>PUN's extension methods used by the game.</summary>
public static class Extensions
{
	public static PhotonView GetPhotonView(this GameObject go) { return go.GetComponent<PhotonView>(); }
}
