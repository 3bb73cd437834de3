// Stand-in for an older LiteNetLib API (NetManager, NetPeer.ConnectId, SendOptions, LiteNetLib.Utils) as this game
// calls it, handing on to the served LiteNetLib 2.1.5 (extern alias Served): only the members the game calls.
extern alias Served;
using System;
using System.Collections.Generic;
using System.Threading;
using LiteNetLib.Utils;
using L = Served::LiteNetLib;

namespace LiteNetLib
{
    public enum SendOptions : byte { ReliableOrdered = L.DeliveryMethod.ReliableOrdered }

    /// <summary>
    /// Empty here, unlike LiteNetLib's DisconnectInfo, which carries the disconnect reason and
    /// socket error, so handlers always get a blank one.
    /// </summary>
    public struct DisconnectInfo { }

    public class EventBasedNetListener
    {
        public event Action<NetPeer> PeerConnectedEvent;
        public event Action<NetPeer, DisconnectInfo> PeerDisconnectedEvent;
        public event Action<NetPeer, NetDataReader> NetworkReceiveEvent;

        internal void Connected(NetPeer peer) => PeerConnectedEvent?.Invoke(peer);
        internal void Disconnected(NetPeer peer) => PeerDisconnectedEvent?.Invoke(peer, new DisconnectInfo());
        internal void Received(NetPeer peer, NetDataReader reader) => NetworkReceiveEvent?.Invoke(peer, reader);
    }

    public class NetPeer
    {
        static long _lastId = DateTime.UtcNow.Ticks;
        readonly L.NetPeer _peer;

        /// <summary>
        /// ConnectId here is a process-wide counter seeded from the clock, not the id LiteNetLib
        /// shares between both ends of a connection, so two peers never see the same value.
        /// </summary>
        NetPeer(L.NetPeer peer) { _peer = peer; ConnectId = Interlocked.Increment(ref _lastId); }

        internal static NetPeer Of(L.NetPeer peer)
        {
            lock (peer) return peer.Tag as NetPeer ?? (NetPeer)(peer.Tag = new NetPeer(peer));
        }

        public long ConnectId { get; }

        public void Send(NetDataWriter writer, SendOptions options) => _peer.Send(writer.Inner, (L.DeliveryMethod)options);
    }

    public class NetManager
    {
        readonly L.NetManager _manager;
        readonly string _connectKey;

        public NetManager(EventBasedNetListener listener, string connectKey) : this(listener, 1, connectKey) { }

        public NetManager(EventBasedNetListener listener, int maxConnections, string connectKey)
        {
            _connectKey = connectKey;
            var events = new L.EventBasedNetListener();
            _manager = new L.NetManager(events) { AutoRecycle = true };
            events.ConnectionRequestEvent += request =>
            {
                if (_manager.ConnectedPeersCount < maxConnections) request.AcceptIfKey(connectKey);
                else request.Reject();
            };
            events.PeerConnectedEvent += peer => listener.Connected(NetPeer.Of(peer));
            events.PeerDisconnectedEvent += (peer, info) => listener.Disconnected(NetPeer.Of(peer));
            events.NetworkReceiveEvent += (peer, reader, channel, method) => listener.Received(NetPeer.Of(peer), new NetDataReader(reader));
        }

        public bool IsRunning => _manager.IsRunning;
        public int PeersCount => _manager.ConnectedPeersCount;
        public bool DiscoveryEnabled { set => _manager.BroadcastReceiveEnabled = value; }
        public int UpdateTime { set => _manager.UpdateTime = value; }

        public bool Start() => _manager.Start();
        public bool Start(int port) => _manager.Start(port);
        public void Connect(string host, int port) => _manager.Connect(host, port, _connectKey);
        public void PollEvents() => _manager.PollEvents();
        public void Stop() => _manager.Stop();

        public NetPeer[] GetPeers()
        {
            var peers = new List<L.NetPeer>();
            _manager.GetConnectedPeers(peers);
            return peers.ConvertAll(NetPeer.Of).ToArray();
        }

        public void SendToAll(NetDataWriter writer, SendOptions options) => _manager.SendToAll(writer.Inner, (L.DeliveryMethod)options);
    }
}

namespace LiteNetLib.Utils
{
    public class NetDataWriter
    {
        internal readonly L.Utils.NetDataWriter Inner = new L.Utils.NetDataWriter();

        public void Put(string value) => Inner.PutLargeString(value);
    }

    public class NetDataReader
    {
        readonly L.Utils.NetDataReader _reader;

        internal NetDataReader(L.Utils.NetDataReader reader) { _reader = reader; }

        public string GetString(int maxLength)
        {
            string value = _reader.GetLargeString();
            return value.Length > maxLength ? string.Empty : value;
        }
    }
}
