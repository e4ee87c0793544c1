// Stand-in for Photon PUN classic: PhotonView, PunRPC, PhotonMessageInfo and PhotonStream. An RPC that includes the
// local client reaches the [PunRPC] methods of that name on the view's GameObject on the next frame; there are no others.
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public struct PhotonMessageInfo
{
}

public class PhotonStream
{
}

public class PhotonView : MonoBehaviour
{
	public int viewID { get; set; }

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (target == PhotonTargets.Others) return;
		GameObject go = gameObject;
		Host.Later(() => PhotonHandler.SendRpc(go, methodName, parameters));
	}
}
