// Stand-in for the RUDPNetworking library's API as this game calls it, handing on to LiteNetLib.
using System;
using System.Collections.Generic;
using System.Threading;
using RUDPNetworking.NetworkingUtilites;
using L = LiteNetLib;

namespace RUDPNetworking
{
    public enum SendOptions : byte { ReliableOrdered = L.DeliveryMethod.ReliableOrdered }

    public struct DisconnectInfo { }

    public class EventBasedNetListener
    {
        public event Action<NetPeer> ConnectEvent;
        public event Action<NetPeer, DisconnectInfo> DisconnectEvent;
        public event Action<NetPeer, NetDataReader> NetworkReceiveEvent;

        internal void Connected(NetPeer peer) => ConnectEvent?.Invoke(peer);
        internal void Disconnected(NetPeer peer) => DisconnectEvent?.Invoke(peer, new DisconnectInfo());
        internal void Received(NetPeer peer, NetDataReader reader) => NetworkReceiveEvent?.Invoke(peer, reader);
    }

    public class NetPeer
    {
        static long _lastId = DateTime.UtcNow.Ticks;
        readonly L.NetPeer _peer;

        NetPeer(L.NetPeer peer) { _peer = peer; ConnectId = Interlocked.Increment(ref _lastId); }

        internal static NetPeer Of(L.NetPeer peer)
        {
            lock (peer) return peer.Tag as NetPeer ?? (NetPeer)(peer.Tag = new NetPeer(peer));
        }

        public long ConnectId { get; }

        public void Send(NetDataWriter writer, SendOptions options) => _peer.Send(writer.Inner, (L.DeliveryMethod)options);
    }

    public class Networker
    {
        readonly L.NetManager _manager;
        readonly string _connectKey;

        public Networker(EventBasedNetListener listener, string connectKey) : this(listener, 1, connectKey) { }

        public Networker(EventBasedNetListener listener, int maxConnections, string connectKey)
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

namespace RUDPNetworking.NetworkingUtilites
{
    public class NetDataWriter
    {
        internal readonly LiteNetLib.Utils.NetDataWriter Inner = new LiteNetLib.Utils.NetDataWriter();

        public void Put(string value) => Inner.PutLargeString(value);
    }

    public class NetDataReader
    {
        readonly LiteNetLib.Utils.NetDataReader _reader;

        internal NetDataReader(LiteNetLib.Utils.NetDataReader reader) { _reader = reader; }

        public string GetString(int maxLength)
        {
            string value = _reader.GetLargeString();
            return value.Length > maxLength ? string.Empty : value;
        }
    }
}
