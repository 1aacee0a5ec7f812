// Plain stand-in for XNA's Microsoft.Xna.Framework.Net (Xbox LIVE and System Link sessions),
// which MonoGame does not have and which is not rebuilt here. No LIVE or LAN is reachable: a
// created session is hosted on this machine with its local gamers only, a search finds no
// session and a join fails. What one gamer sends reaches the other gamers of the same session,
// in order, as real bytes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        PlayerMatch,
        SystemLink,
    }

    public enum NetworkSessionState
    {
        Lobby,
        Playing,
    }

    public enum SendDataOptions
    {
        InOrder,
    }

    public class NetworkException : Exception
    {
        public NetworkException(string message)
            : base(message)
        {
        }
    }

    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public bool IsLocal
        {
            get { return this is LocalNetworkGamer; }
        }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        private NetworkSession session;
        private Queue<KeyValuePair<NetworkGamer, byte[]>> received = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, string gamertag)
            : base(gamertag)
        {
            this.session = session;
        }

        /// <summary>
        /// Hands the written bytes to every other gamer of the session and empties the writer.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            byte[] bytes = data.TakeBytes();
            foreach (NetworkGamer gamer in session.AllGamers)
            {
                if (gamer != this)
                {
                    ((LocalNetworkGamer)gamer).received.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(this, bytes));
                }
            }
        }

        public bool IsDataAvailable
        {
            get { return received.Count > 0; }
        }

        /// <summary>
        /// Loads the oldest packet into the reader and names the gamer who sent it.
        /// </summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> packet = received.Dequeue();
            sender = packet.Key;
            data.Load(packet.Value);
            return packet.Value.Length;
        }
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }

        internal byte[] TakeBytes()
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] bytes = stream.ToArray();
            stream.SetLength(0);
            return bytes;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }

        internal void Load(byte[] bytes)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(bytes, 0, bytes.Length);
            stream.Position = 0;
        }
    }

    public class AvailableNetworkSession
    {
        private AvailableNetworkSession()
        {
        }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
    {
        internal AvailableNetworkSessionCollection()
            : base(new List<AvailableNetworkSession>())
        {
        }
    }

    public class NetworkSession
    {
        private List<NetworkGamer> allGamers = new List<NetworkGamer>();
        private List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();

        /// <summary>
        /// A session hosted here, with one local gamer, "Player N", for each one asked for.
        /// </summary>
        private NetworkSession(int maxLocalGamers)
        {
            for (int i = 0; i < maxLocalGamers; i++)
            {
                LocalNetworkGamer gamer = new LocalNetworkGamer(this, "Player " + (i + 1));
                allGamers.Add(gamer);
                localGamers.Add(gamer);
            }
            SessionState = NetworkSessionState.Lobby;
        }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers, AsyncCallback callback, object asyncState)
        {
            return CompletedResult.Complete(new NetworkSession(maxLocalGamers), callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return (NetworkSession)((CompletedResult)result).Value;
        }

        /// <summary>
        /// No LIVE or LAN is reachable, so no session is ever found.
        /// </summary>
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, int maxLocalGamers, object searchProperties, AsyncCallback callback, object asyncState)
        {
            return CompletedResult.Complete(new AvailableNetworkSessionCollection(), callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return (AvailableNetworkSessionCollection)((CompletedResult)result).Value;
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            return CompletedResult.Complete(availableSession, callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            throw new NetworkException("No session can be reached to join.");
        }

        public ReadOnlyCollection<NetworkGamer> AllGamers
        {
            get { return allGamers.AsReadOnly(); }
        }

        public ReadOnlyCollection<LocalNetworkGamer> LocalGamers
        {
            get { return localGamers.AsReadOnly(); }
        }

        public bool IsHost
        {
            get { return true; }
        }

        public NetworkGamer Host
        {
            get { return allGamers[0]; }
        }

        public NetworkSessionState SessionState { get; private set; }

        public bool AllowHostMigration { get; set; }

        public bool AllowJoinInProgress { get; set; }

        public void StartGame()
        {
            SessionState = NetworkSessionState.Playing;
        }
    }
}
