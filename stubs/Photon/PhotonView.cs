// Stand-in for Photon PUN: the network view of a GameObject, its RPCs, and the serialization types.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

/// <summary>
/// This is empty in the stub; in PUN it carries the sender and a timestamp.
/// </summary>
public struct PhotonMessageInfo { }

public class PhotonStream {
	public bool isWriting;
	readonly Queue<object> data = new Queue<object>();

	public void SendNext(object value) { data.Enqueue(value); }
	public object ReceiveNext() { return data.Dequeue(); }
}

public class PhotonView : MonoBehaviour {
	public int viewID, ownerId;
	public object[] instantiationData;

	// ownerId 0: a scene view, run by the master.
	public PhotonPlayer owner { get { return PhotonNetwork.room == null ? null : PhotonNetwork.room.players.Find(p => p.ID == ownerId); } }
	public bool isMine { get { return ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID; } }

	public static PhotonView Find(int viewID) {
		PhotonView view;
		PhotonNetwork.views.TryGetValue(viewID, out view);
		return view;
	}

	void Awake() {
		if (viewID == 0) {
			int last = 0;
			viewID = PhotonNetwork.NewId(0, ref last);
		}
		PhotonNetwork.views[viewID] = this;
	}

	void OnDestroy() {
		PhotonView view;
		if (PhotonNetwork.views.TryGetValue(viewID, out view) && ReferenceEquals(view, this))
			PhotonNetwork.views.Remove(viewID);
	}

	// Only this client is here: a call that includes it runs at once, the others reach no one.
	public void RPC(string methodName, PhotonTargets target, params object[] parameters) {
		if (target == PhotonTargets.MasterClient ? PhotonNetwork.isMasterClient : target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered)
			Run(methodName, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) {
		if (targetPlayer == PhotonNetwork.player)
			Run(methodName, parameters);
	}

	void Run(string methodName, object[] args) {
		bool found = false;
		foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>()) {
			// A method whose last parameter is a PhotonMessageInfo, which PUN fills in, never
			// matches here, because the arguments must match the parameters one for one.
			MethodInfo method = PhotonNetwork.Methods(behaviour.GetType(), methodName).Find(m => m.IsDefined(typeof(PunRPC), true) && PhotonNetwork.Takes(m, args));
			if (method != null) {
				found = true;
				PhotonNetwork.Call(method, behaviour, args);
			}
		}
		if (!found)
			Debug.LogError(string.Format("PhotonView {0} has no [PunRPC] method {1} for these arguments", viewID, methodName));
	}
}
