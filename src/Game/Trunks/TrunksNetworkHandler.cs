/*
 * Sends a sword mode change from whichever peer makes it to the server and all other clients.
 * SetSwordModeNetworked picks the route: a server broadcasts an RPC straight away, while a client
 * sends a command to the server. The server applies the command and relays it as the RPC. Each
 * message carries a numeric id, the object's netId and the mode as an int32. The static
 * constructor registers the receivers by those same ids so incoming messages reach the Invoke
 * methods.
 */
using UnityEngine;
using UnityEngine.Networking;
using NS_KingModUtilities;

namespace NS_Trunks
{
    public class TrunksNetworkHandler : NetworkComponent
    {
        private static int kCmdCmdSetSwordModeNetworked;
        private static int kRpcRpcSetSwordModeNetworked;

        /// <summary>
        /// Runs on the server. It applies the mode unless the server is itself the authority, which
        /// has already applied it locally. It then relays the mode to every client.
        /// </summary>
        [Command]
        private void CmdSetSwordModeNetworked(ESwordMode swordModeValue)
        {
            if (!IsAuthority())
            {
                GetComponent<SwordHandler>().SetSwordMode(swordModeValue);
            }

            CallRpcSetSwordModeNetworked(swordModeValue);
            return;
        }

        /// <summary>
        /// The server has applied the mode in the command or at its origin, and the authority has
        /// already applied it locally. Skipping both avoids setting the mode twice.
        /// </summary>
        [ClientRpc]
        private void RpcSetSwordModeNetworked(ESwordMode swordModeValue)
        {
            if (IsServer() || IsAuthority())
            {
                return;
            }

            GetComponent<SwordHandler>().SetSwordMode(swordModeValue);
            return;
        }

        public void SetSwordModeNetworked(ESwordMode swordModeValue)
        {
            if (IsServer())
            {
                CallRpcSetSwordModeNetworked(swordModeValue);
            }
            else
            {
                CallCmdSetSwordModeNetworked(swordModeValue);
            }
            return;
        }
        /// <summary>
        /// Receiving side of the command: reads the int32 written by CallCmdSetSwordModeNetworked
        /// and casts it back to the enum. It refuses to run when no server is active.
        /// </summary>
        protected static void InvokeCmdCmdSetSwordModeNetworked(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetSwordModeNetworked called on client.");
                return;
            }
            ((TrunksNetworkHandler)obj).CmdSetSwordModeNetworked((ESwordMode)reader.ReadInt32());
            return;
        }

        public void CallCmdSetSwordModeNetworked(ESwordMode swordModeValue)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdSetSwordModeNetworked called on server.");
                return;
            }
            // A host is both client and server, so it runs the command body directly and sends no
            // message.
            if (base.isServer)
            {
                CmdSetSwordModeNetworked(swordModeValue);
                return;
            }
            // The write order — header, id, netId, mode — must match what the receiving side
            // reads. The mode is sent as an int32 on channel 0.
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)TrunksNetworkHandler.kCmdCmdSetSwordModeNetworked);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write((int)swordModeValue);
            base.SendCommandInternal(networkWriter, 0, "CmdSetSwordModeNetworked");
            return;
        }

        /// <summary>
        /// Receiving side of the RPC. It only runs on an active client, then reads the mode the
        /// same way as the command path.
        /// </summary>
        protected static void InvokeRpcRpcSetSwordModeNetworked(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSetSwordModeNetworked called on server.");
                return;
            }
            ((TrunksNetworkHandler)obj).RpcSetSwordModeNetworked((ESwordMode)reader.ReadInt32());
            return;
        }

        public void CallRpcSetSwordModeNetworked(ESwordMode swordModeValue)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcSetSwordModeNetworked called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)TrunksNetworkHandler.kRpcRpcSetSwordModeNetworked);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write((int)swordModeValue);
            SendRPCInternal(networkWriter, 0, "RpcSetSwordModeNetworked");
            return;
        }
        /// <summary>
        /// Registers the command and RPC handlers under fixed ids. Sending and receiving peers must
        /// use the same ids, or messages will not reach these methods.
        /// </summary>
        static TrunksNetworkHandler()
        {
            TrunksNetworkHandler.kCmdCmdSetSwordModeNetworked = 2821620;
            NetworkBehaviour.RegisterCommandDelegate(typeof(TrunksNetworkHandler), TrunksNetworkHandler.kCmdCmdSetSwordModeNetworked, new NetworkBehaviour.CmdDelegate(TrunksNetworkHandler.InvokeCmdCmdSetSwordModeNetworked));
            TrunksNetworkHandler.kRpcRpcSetSwordModeNetworked = -492123170;
            NetworkBehaviour.RegisterRpcDelegate(typeof(TrunksNetworkHandler), TrunksNetworkHandler.kRpcRpcSetSwordModeNetworked, new NetworkBehaviour.CmdDelegate(TrunksNetworkHandler.InvokeRpcRpcSetSwordModeNetworked));
            NetworkCRC.RegisterBehaviour("TrunksNetworkHandler", 0);
            return;
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
            return;
        }
    }
}
