// Stand-in for Unity's UNet (UnityEngine.Networking): NetworkIdentity, NetworkBehaviour with its command and RPC
// delegate registries, NetworkWriter/NetworkReader. A sent command or RPC is read back from the bytes its caller
// wrote (header, hash, netId) and handed to the registered delegate on the server's copy of the object with that
// netId (command) or on every copy of it (RPC).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    public struct NetworkInstanceId
    {
        public NetworkInstanceId(uint value)
        {
            Value = value;
        }

        public uint Value { get; }

        public override string ToString() => Value.ToString();
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId;
        public bool isServer = true;
        public bool hasAuthority = true;
    }

    public static class NetworkServer
    {
        private static uint s_lastNetId;

        /// <summary>
        /// Always true in this stub, as is NetworkClient.active, so code gated on either of them
        /// always runs.
        /// </summary>
        public static bool active => true;

        public static void Spawn(GameObject gameObject) => gameObject.GetComponent<NetworkIdentity>().netId = new NetworkInstanceId(++s_lastNetId);
    }

    public static class NetworkClient
    {
        public static bool active => true;
    }

    public static class NetworkCRC
    {
        // The CRC check compares script versions between machines; all the stand-in's copies run the same scripts.
        public static void RegisterBehaviour(string name, int channel)
        {
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        private const short CommandMessage = 5;
        private static readonly Dictionary<int, CmdDelegate> s_commands = new Dictionary<int, CmdDelegate>();
        private static readonly Dictionary<int, CmdDelegate> s_rpcs = new Dictionary<int, CmdDelegate>();

        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

        public bool isServer => GetComponent<NetworkIdentity>().isServer;

        public bool hasAuthority => GetComponent<NetworkIdentity>().hasAuthority;

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;

        public virtual void OnDeserialize(NetworkReader reader, bool initialState)
        {
        }

        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) => s_commands[cmdHash] = func;

        protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func) => s_rpcs[cmdHash] = func;

        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName) => Deliver(writer);

        protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName) => Deliver(writer);

        /// <summary>
        /// No bytes leave the process. Each handler runs before the send call returns, and the
        /// channelId and the name passed to the send are not used.
        /// </summary>
        private void Deliver(NetworkWriter writer)
        {
            var reader = new NetworkReader(writer.ToArray());
            reader.ReadInt16();
            bool command = reader.ReadInt16() == CommandMessage;
            CmdDelegate handler = (command ? s_commands : s_rpcs)[(int)reader.ReadPackedUInt32()];
            uint netId = reader.ReadNetworkId().Value;
            int arguments = reader.Position;
            foreach (NetworkIdentity copy in FindObjectsOfType<NetworkIdentity>().Where(i => i.netId.Value == netId && (i.isServer || !command)))
            {
                reader.Position = arguments;
                int world = Engine.CurrentWorld;
                Engine.CurrentWorld = copy.gameObject.world;
                handler((NetworkBehaviour)copy.GetComponent(GetType()), reader);
                Engine.CurrentWorld = world;
            }
        }
    }

    public class NetworkWriter
    {
        private readonly MemoryStream m_stream = new MemoryStream();
        private readonly BinaryWriter m_writer;

        public NetworkWriter()
        {
            m_writer = new BinaryWriter(m_stream);
        }

        public void Write(short value) => m_writer.Write(value);

        public void Write(int value) => m_writer.Write(value);

        public void Write(NetworkInstanceId value) => WritePackedUInt32(value.Value);

        /// <summary>
        /// Writes seven bits per byte, low bits first, with a continuation bit (300 gives 0xAC
        /// 0x02). UNet's packing differs: there, values up to 240 take one byte. Only this stub's
        /// reader decodes this form.
        /// </summary>
        public void WritePackedUInt32(uint value)
        {
            do
            {
                byte low = (byte)(value & 0x7F);
                value >>= 7;
                m_writer.Write(value == 0 ? low : (byte)(low | 0x80));
            }
            while (value != 0);
        }

        public byte[] ToArray() => m_stream.ToArray();
    }

    public class NetworkReader
    {
        private readonly BinaryReader m_reader;

        public NetworkReader(byte[] buffer)
        {
            m_reader = new BinaryReader(new MemoryStream(buffer));
        }

        public int Position
        {
            get => (int)m_reader.BaseStream.Position;
            set => m_reader.BaseStream.Position = value;
        }

        public short ReadInt16() => m_reader.ReadInt16();

        public int ReadInt32() => m_reader.ReadInt32();

        public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(ReadPackedUInt32());

        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = m_reader.ReadByte();
                value |= (uint)(b & 0x7F) << shift;
                if (b < 0x80)
                {
                    return value;
                }
            }
        }
    }
}
