/*
 * Server status page that shows the host IP, port and active connection count. Init looks up the
 * page and its text children, sets "NOT STARTED" placeholders, subscribes to the server
 * NetworkManager events and hides the page. Each event handler queues its text changes through
 * ThreadManager.RunMain, so the labels change only when ThreadManager.Update next runs its queue.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Server
{    
    public class ServerControlPage : UIElement
    {
        #region fields
        private GameObject _page;
        
        private Text _textIP;
        private Text _textPORT;
        private Text _textVersion;
        private Text _textActiveConnections;
        #endregion

        #region ctor
        public ServerControlPage() { }
        #endregion

        #region methods
        /// <summary>
        /// Must run before Show, Hide or any event fires, because _page and the text fields are
        /// assigned only here. Transform.Find returns null for a missing child, which makes the
        /// GetComponent call that follows throw.
        /// </summary>
        public void Init()
        {
            _page = Utilites.Find("ServerControlPage", false);

            _textIP = _page.transform.Find("Text_Server_IP").GetComponent<Text>();
            _textPORT = _page.transform.Find("Text_Server_Port").GetComponent<Text>();
            _textActiveConnections = _page.transform.Find("Text_ActiveConnections").GetComponent<Text>();
            _textVersion = _page.transform.Find("Text_Version").GetComponent<Text>();

            _textIP.text = "NOT STARTED";
            _textPORT.text = "NOT STARTED";
            _textActiveConnections.text = "Active connections: " + 0;

            MM_Server.NetworkManager.Event_ServerStart += OnEvent_ServerStart;
            MM_Server.NetworkManager.Event_ServerStop += OnEvent_ServerStop;
            MM_Server.NetworkManager.Event_ChangeConnectionsCount += OnEvent_ChangeConnectionsCount;

            // The page starts hidden and stays that way until UIManager shows it.
            Hide();
        }

        public void Update()
        {
            
        }

        public void Show()
        {
            _page.SetActive(true);
        }

        public void Hide()
        {
            _page.SetActive(false);
        }

        public void Dispose()
        {
            
        }

        void OnEvent_ServerStart()
        {
            // The lambda reads the IP, port and count when the queued action runs, not when the
            // event fired.
            MM_Server.ThreadManager.RunMain(() =>
            {
                _textIP.text = GetIP();
                _textPORT.text = "" + Main.GetPort;
                _textActiveConnections.text = "Active connections: " + MM_Server.NetworkManager.GetConnectionsCount;
            });
        }

        void OnEvent_ServerStop()
        {
            MM_Server.ThreadManager.RunMain(() =>
            {
                _textIP.text = "NOT STARTED";
                _textPORT.text = "NOT STARTED";
                _textActiveConnections.text = "Active connections: " + 0;
            });
        }

        void OnEvent_ChangeConnectionsCount()
        {
            MM_Server.ThreadManager.RunMain(() =>
            {
                _textActiveConnections.text = "Active connections: " + MM_Server.NetworkManager.GetConnectionsCount;
            });
        }

        /// <summary>
        /// Resolves the local host name and returns the last entry of its address list. Which
        /// address that is depends on the order the system returns; an empty list throws
        /// IndexOutOfRangeException.
        /// </summary>
        string GetIP()
        {
            string res = string.Empty;

            res = System.Net.Dns.GetHostName();
            System.Net.IPHostEntry ipList = System.Net.Dns.GetHostEntry(res);
            System.Net.IPAddress[] address = ipList.AddressList;
            return (address[address.Length - 1]).ToString();
        }
        #endregion
    }
}
