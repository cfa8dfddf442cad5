// Stand-in for Photon PUN 1.x (PhotonView, [PunRPC], PhotonTargets): RPCs run on this client only, the one client here.
using System;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
    All,
    Others,
    MasterClient
}

public class PhotonView : Component
{
    internal int viewID;

    // Null for a scene view: the master client controls it.
    public PhotonPlayer owner { get; internal set; }
    public object[] instantiationData { get; internal set; }

    public bool isMine
    {
        get { return owner != null ? owner == PhotonNetwork.player : PhotonNetwork.isMasterClient; }
    }

    /// <summary>
    /// Only sets the owner locally; PUN also sends the change to the other clients.
    /// </summary>
    public void TransferOwnership(PhotonPlayer newOwner)
    {
        owner = newOwner;
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        // Others: nobody else is here. MasterClient: wherever an RPC can go, this client is the master.
        if (target != PhotonTargets.Others)
        {
            Run(methodName, parameters);
        }
    }

    /// <summary>
    /// A player other than the local one gets nothing here, where PUN sends the call over the
    /// network.
    /// </summary>
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (targetPlayer == null)
        {
            Debug.LogWarning("RPC can't be sent to target PhotonPlayer being null! Did not send \"" + methodName + "\" call.");
        }
        else if (targetPlayer == PhotonNetwork.player)
        {
            Run(methodName, parameters);
        }
    }

    void Run(string methodName, object[] parameters)
    {
        if (!PhotonNetwork.offlineMode && PhotonNetwork.room == null)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Did not send \"" + methodName + "\" call.");
            return;
        }
        bool found = false;
        foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
        {
            if (IsRpc(behaviour.GetType(), methodName))
            {
                found = true;
                Host.Send(behaviour, methodName, parameters);
            }
        }
        if (!found)
        {
            Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute.");
        }
    }

    static bool IsRpc(Type type, string methodName)
    {
        for (; type != null; type = type.BaseType)
        {
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (method.Name == methodName && method.IsDefined(typeof(PunRPC), false))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
