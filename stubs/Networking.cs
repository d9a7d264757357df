// Stand-in for Unity's UNet networking (UnityEngine.Networking), written for this project from what
// the plug-in calls; not Unity's code. This process is the host: server and local client at once,
// with authority over every object. Writers and readers really write and read bytes, and a command
// or RPC sent here is delivered back to the delegate registered for its hash.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Networking
{
	[AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }

	public static class NetworkServer
	{
		public static bool active { get; set; } = true;
		/// <summary>
		/// This does nothing here, while Unity's NetworkServer.Spawn also creates the object on
		/// connected clients.
		/// </summary>
		public static void Spawn(GameObject obj) { }
	}

	public static class NetworkClient
	{
		public static bool active { get; set; } = true;
	}

	public static class NetworkCRC
	{
		public static void RegisterBehaviour(string name, int channel) { }
	}

	public struct NetworkInstanceId
	{
		public readonly uint Value;
		public NetworkInstanceId(uint value) { Value = value; }
	}

	public class NetworkIdentity : MonoBehaviour
	{
		private static uint lastId;
		private static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
		public bool localPlayerAuthority;
		[NonSerialized] public NetworkInstanceId netId;
		public bool hasAuthority => NetworkClient.active;

		private void Awake()
		{
			netId = new NetworkInstanceId(++lastId);
			spawned[netId.Value] = this;
		}

		internal static NetworkIdentity Find(NetworkInstanceId id) => spawned.TryGetValue(id.Value, out var found) && found ? found : null;
	}

	public class NetworkBehaviour : MonoBehaviour
	{
		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);
		private static readonly Dictionary<int, (Type type, CmdDelegate call)> delegates = new Dictionary<int, (Type, CmdDelegate)>();

		[NonSerialized] private uint dirtyBits;
		protected uint syncVarDirtyBits => dirtyBits;
		public bool isServer => NetworkServer.active;
		public void ClearAllDirtyBits() => dirtyBits = 0;

		protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
		{
			if (EqualityComparer<T>.Default.Equals(value, fieldValue)) return;
			fieldValue = value;
			dirtyBits |= dirtyBit;
		}

		public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;
		public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }

		protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) => delegates[cmdHash] = (invokeClass, func);
		protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func) => delegates[cmdHash] = (invokeClass, func);

		protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName) => Deliver(writer);
		protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName) => Deliver(writer);

		// The loopback: the message's header is read back and its arguments go to the invoker.
		private static void Deliver(NetworkWriter writer)
		{
			var reader = new NetworkReader(writer.ToArray());
			reader.ReadInt16();
			reader.ReadInt16();
			var (type, call) = delegates[(int)reader.ReadPackedUInt32()];
			NetworkIdentity target = NetworkIdentity.Find(reader.ReadNetworkId());
			if (target) call((NetworkBehaviour)target.gameObject.GetComponent(type), reader);
		}
	}

	public class NetworkWriter
	{
		private readonly MemoryStream stream = new MemoryStream();
		private readonly BinaryWriter writer;
		public NetworkWriter() { writer = new BinaryWriter(stream); }
		public void Write(short value) => writer.Write(value);
		public void Write(int value) => writer.Write(value);
		public void Write(float value) => writer.Write(value);
		public void Write(NetworkInstanceId value) => WritePackedUInt32(value.Value);
		/// <summary>
		/// This packs seven bits a byte with a high continuation bit. UNet packs by value ranges
		/// instead, so values from 128 up give different bytes than the game's.
		/// </summary>
		public void WritePackedUInt32(uint value)
		{
			for (; value >= 0x80; value >>= 7) writer.Write((byte)(value | 0x80));
			writer.Write((byte)value);
		}
		public byte[] ToArray() => stream.ToArray();
	}

	public class NetworkReader
	{
		private readonly BinaryReader reader;
		public NetworkReader(byte[] buffer) { reader = new BinaryReader(new MemoryStream(buffer)); }
		public short ReadInt16() => reader.ReadInt16();
		public int ReadInt32() => reader.ReadInt32();
		public float ReadSingle() => reader.ReadSingle();
		public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(ReadPackedUInt32());
		public uint ReadPackedUInt32()
		{
			uint value = 0;
			for (int shift = 0; ; shift += 7)
			{
				byte b = reader.ReadByte();
				value |= (uint)(b & 0x7F) << shift;
				if (b < 0x80) return value;
			}
		}
	}
}
