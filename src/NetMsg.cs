/*
 * Frames, encrypts and sends game messages over LiteNetLib, and turns received packets back into a
 * type and an argument list. Every send overload first calls PrepearePackage, which writes the
 * message type as a decimal number, a '▲', and then the arguments joined by '▼'. It then encrypts
 * that whole string through Package.Encript with the static key PRIVATE_FOR_DATA. The encrypted
 * string goes into a NetDataWriter and is sent ReliableOrdered to one peer, to each live
 * connection recorded for a player, or to every server peer. ReadMsg reverses the steps, so both
 * ends must share the key and the MsgType numbering.
 */
using LiteNetLib;
using LiteNetLib.Utils;
using System;

namespace CockFighter
{
    public class NetMsg
    {
        /// <summary>
        /// Holds one message string that is changed in place. Whether data is plain text or cipher
        /// text depends on which of Encript or Decript ran last.
        /// </summary>
        public class Package
        {
            public string data;

            public Package()
            {

            }

            /// <summary>
            /// Replaces data with Utilites.Encrypt output under PRIVATE_FOR_DATA. A second call
            /// encrypts the already encrypted text again, which is why PrepearePackage calls it
            /// exactly once per package.
            /// </summary>
            public void Encript()
            {
                string encriptedData = Utilites.Encrypt(this.data, PRIVATE_FOR_DATA);
                this.data = encriptedData;
            }

            /// <summary>
            /// Reverses Encript only when the same key is in force on both ends. ReadMsg relies on
            /// the same static field that PrepearePackage used when sending.
            /// </summary>
            public void Decript()
            {
                string decriptedData = Utilites.Decrypt(this.data, PRIVATE_FOR_DATA);
                this.data = decriptedData;
            }
        }

        /// <summary>
        /// Static and not readonly, so assigning it at runtime changes the result of every later
        /// Encript and Decript in the process.
        /// </summary>
        public static string PRIVATE_FOR_DATA = "REPLACE_WITH_32_CHAR_SECRET_KEY!";
        /// <summary>
        /// The enum is backed by byte, but PrepearePackage writes the value as Int16 decimal text,
        /// so only the number crosses the wire. Inserting or reordering members shifts every later
        /// number and breaks agreement with peers built on the old order.
        /// </summary>
        public enum MsgType
       : byte
        {
            NONE,

        #region SER


        /// <summary>
        /// NONE is 0, so the members in this region count up from C_GetVersion_S = 1 to
        /// C_PurchaseComplete_S = 40; the blank line before C_SetReplanishADTime_S does not skip a
        /// value.
        /// </summary>
        C_GetVersion_S,
        C_LogInUid_S,
        C_CheckName_S,
        C_SetName_S,
        C_PlatformIntegration_S,
        C_SendSupportEmail_S,
        C_GenerateLinkCode_S,
        C_SendCodeForLink_S,
        C_CheckIsCanPlay_S,
        C_IsPlayinOff_S,
        C_GetFriends_S,
        C_FindPlayerByName_S,
        C_DoBid_S,
        C_SendFriendInvite_C,
        C_OnFriendInviteAction_S,
        C_InviteAFight_S,
        C_RefreshInviteAFight_S,
        C_ChangeInviteAFight_S,
        C_DoInviteAFight_S,
        C_SendChatMsg_S,
        C_DeleteMessages_S,
        C_DirectMessage_S,
        C_GlobalMsgWasRead_S,
        C_GetTournament_S,
        C_ShareProgramm_S,
        C_GetInviteFilter_S,
        C_OnGetProgramAction_S,
        C_SyncData_S,
        C_EnterTournament_S,
        C_ExitTournament_S,
        C_BotFight_S,
        C_TitleFight_S,
        C_SetWager_S,
        C_Swap_S,
        C_RemoveFriends_S,

        C_SetReplanishADTime_S,
        C_SetTrainADTime_S,
        C_SetDollarsADTime_S,
        C_ADSReport_S,
        C_PurchaseComplete_S,
        #endregion

        #region CLI


        /// <summary>
        /// Numbering carries on from the first region, so S_SendVersion_C is 41 and
        /// S_OpponentSwaped_C is 69. That is well inside the byte range.
        /// </summary>
        S_SendVersion_C,
        S_LogInResult_C,
        S_NameChecked_C,
        S_SetNameResult_C,
        S_ChangeDataByIntegration_C,
        S_PlatformIntegrated_C,
        S_CodeWasGenerated_C,
        S_SendDataForNewDevice_C,
        S_SendWrongCode_C,
        S_CheckIsCanPlay_C,
        S_SendFriends_C,
        S_PlayersFinded_C,
        S_AddGlobalMsg_C,
        S_RefreshInviteAFightResult_C,
        S_NewChatMsg_C,
        S_MessagesWasDeleted_C,
        S_TournChangeDollars_C,
        S_TournChangeFC_C,
        S_NeedUpdateTournament_C,
        S_TournamentUpdated_C,
        S_SendInviteFilter_C,
        S_AddFightProgram_C,
        S_DataWasSync_C,
        S_PlayerEnteredTournament_S,
        S_PlayerExitedTournament_S,
        S_CanEnterAnotherTournament_C,
        S_TitleCheck_C,
        S_WagerWasSetted_C,
        S_OpponentSwaped_C,
        #endregion

        // the names each side sends, as the numbers the other side reads
        Request_GetVersion = C_GetVersion_S,
        /// <summary>
        /// Each name here is an alias and takes no new number. For example, Request_LogIn has the
        /// value of C_LogInUid_S, 2, and a packet built with either name is identical.
        /// </summary>
        Request_LogIn = C_LogInUid_S,
        Request_CheckName = C_CheckName_S,
        Request_SetName = C_SetName_S,
        Request_PlatformIntegration = C_PlatformIntegration_S,
        Request_SendSupportEmail = C_SendSupportEmail_S,
        Request_GenerateLinkCode = C_GenerateLinkCode_S,
        Request_SendCodeForLink = C_SendCodeForLink_S,
        Request_CheckIsForPlay = C_CheckIsCanPlay_S,
        Request_GetFriends = C_GetFriends_S,
        Request_FindPlayerByName = C_FindPlayerByName_S,
        Request_DoBid = C_DoBid_S,
        Request_SendFriendInvite = C_SendFriendInvite_C,
        Request_OnFriendInviteAction = C_OnFriendInviteAction_S,
        Request_InviteAFight = C_InviteAFight_S,
        Request_RefreshInviteAFight = C_RefreshInviteAFight_S,
        Request_ChangeInviteAFight = C_ChangeInviteAFight_S,
        Request_DoInviteAFight = C_DoInviteAFight_S,
        Request_SendChatMsg = C_SendChatMsg_S,
        Request_DeleteMessages = C_DeleteMessages_S,
        Request_SendDirrectMessage = C_DirectMessage_S,
        Request_GlobalMsgWasRead = C_GlobalMsgWasRead_S,
        Request_GetTournament = C_GetTournament_S,
        Request_ShareProgramm = C_ShareProgramm_S,
        Request_GetInviteAFightFilter = C_GetInviteFilter_S,
        Request_OnGetProgramAction = C_OnGetProgramAction_S,
        Request_DataWasSync = C_SyncData_S,
        Request_EnterTournament = C_EnterTournament_S,
        Request_ExitTournament = C_ExitTournament_S,
        Request_BotFight = C_BotFight_S,
        Request_TitleFight = C_TitleFight_S,
        Request_SetWager = C_SetWager_S,
        Request_Swap = C_Swap_S,
        Request_RemoveFriend = C_RemoveFriends_S,
        Request_SetReplanishADTime = C_SetReplanishADTime_S,
        Request_SetTrainADTime = C_SetTrainADTime_S,
        Request_SetDollarsADTime = C_SetDollarsADTime_S,
        Request_ADSReport = C_ADSReport_S,
        Request_PurchaseComplete = C_PurchaseComplete_S,
        SERVER_SET_CLIENT_VERSION = S_SendVersion_C,
        SERVER_LOG_IN_UID = S_LogInResult_C,
        SERVER_CHEK_NAME_RESPONSE = S_NameChecked_C,
        SERVER_SET_CLIENT_DATA = S_SetNameResult_C,
        SERVER_LOG_IN_FACEBOOK_SURCCESS = S_ChangeDataByIntegration_C,
        SERVER_NETWORK_INTEGRATION = S_PlatformIntegrated_C,
        SERVER_GENERATE_DEVICE_CODE = S_CodeWasGenerated_C,
        SERVER_LOG_IN_AUTOREGOCNITION = S_SendDataForNewDevice_C,
        SERVER_LOG_IN_AUTOREGOCNITION_WRONG_CODE = S_SendWrongCode_C,
        SERVER_PLAYER_CAN_PLAY = S_CheckIsCanPlay_C,
        SERVER_SEND_OPONENT_DATA = S_SendFriends_C,
        SERVER_SEND_FINDED_PLAYERS = S_PlayersFinded_C,
        SERVER_ADD_MESSAGE_TO_PLAYER = S_AddGlobalMsg_C,
        SERVER_SEND_INVITE_UPDATE = S_RefreshInviteAFightResult_C,
        SERVER_NEW_CHAT_MSG = S_NewChatMsg_C,
        SERVER_DELETE_GM_MESSAGES = S_MessagesWasDeleted_C,
        SERVER_SEND_DOLLARS = S_TournChangeDollars_C,
        SERVER_SEND_FC = S_TournChangeFC_C,
        SERVER_TOURNAMENT_INFO = S_TournamentUpdated_C,
        SERVER_SEND_INFO_FOR_INVITE_FILTER = S_SendInviteFilter_C,
        SERVER_GET_PROGRAM = S_AddFightProgram_C,
        SERVER_SYNC_DATA = S_DataWasSync_C,
        /// <summary>
        /// S_PlayerEnteredTournament_S has no alias in this list. Only its exit counterpart is
        /// given a SERVER_ name.
        /// </summary>
        SERVER_EXIT_TOURNAMENT = S_PlayerExitedTournament_S,
        SERVER_TOURNAMENT_INVALID = S_CanEnterAnotherTournament_C,
        SERVER_SEND_COLONY_FIGHT_DATA = S_TitleCheck_C,
        SERVER_SEND_NEW_TITLE_WAGER = S_WagerWasSetted_C,
        SERVER_CHANGE_TITLE = S_OpponentSwaped_C,
        /// <summary>
        /// SERVER_SEND_FC and SET_FC both equal S_TournChangeFC_C, and SERVER_SEND_DOLLARS and
        /// SET_MONEY both equal S_TournChangeDollars_C. A switch on MsgType can list only one name
        /// per value, because duplicate case constants do not compile.
        /// </summary>
        COLONIE_FIGHT_END = S_NeedUpdateTournament_C,
        SET_FC = S_TournChangeFC_C,
        SET_MONEY = S_TournChangeDollars_C
    }
        /// <summary>
        /// Sends one packet to a single peer. Failures in Put or Send are logged only when
        /// Main.IsServer is true; otherwise they are dropped. A failed Put does not stop the Send
        /// step, which then sends whatever the writer holds.
        /// </summary>
        public static void SendMsg(NetMsg.MsgType msgType, LiteNetLib.NetPeer reciever, params string[] data)
        {
            NetMsg.Package pack = PrepearePackage(msgType, data);

            NetDataWriter dataWriter = new NetDataWriter();
            try
            {
                dataWriter.Put(pack.data);
            }
            catch (System.Exception ex)
            {
                if (Main.IsServer)
                {
                    Server.MM_Server.DebugManager.LogError("dataWriter.Put " + ex.ToString());
                }
            }
            try
            {
                // ReliableOrdered makes LiteNetLib deliver each message once and in send order.
                // Handlers on the other side may depend on that order.
                reciever.Send(dataWriter, SendOptions.ReliableOrdered);
            }
            catch (System.Exception ex)
            {
                if (Main.IsServer)
                {
                    Server.MM_Server.DebugManager.LogError("reciever.Send " + ex.ToString());
                }
            }
    }

     /// <summary>
     /// Sends to every live connection recorded for a player. A bot returns before anything is
     /// built. A null player still has its package built and encrypted, but nothing is sent.
     /// </summary>
     public static void SendMsg(NetMsg.MsgType msgType, NetPlayer player, params string[] data)
     {
        if (player != null && player.isBot)
        {
            return;
        }

       NetMsg.Package pack = PrepearePackage(msgType, data);

        if (player != null)
        {
            NetDataWriter dataWriter = new NetDataWriter();
            try
            {
                dataWriter.Put(pack.data);
            }
            catch (System.Exception ex)
            {
                if (Main.IsServer)
                {
                    Server.MM_Server.DebugManager.LogError("dataWriter.Put " + ex.ToString());
                }
            }
            // A null or empty listConnections leaves this list empty, so the loops below run zero
            // times and nothing is sent.
            System.Collections.Generic.List<long> listConnections = new System.Collections.Generic.List<long>();
            if (!string.IsNullOrEmpty(player.listConnections))
            {
                listConnections = Parser.DeParse<System.Collections.Generic.List<long>>(player.listConnections);
            }

            // For each stored ConnectId, the loop scans every current server peer, so stale ids
            // match nothing. If an id is stored twice, that peer receives the message twice.
            for (int i = 0; i < listConnections.Count; i++)
            {
                foreach (var connection in Server.MM_Server.NetworkManager.GetServer.GetPeers())
                {
                    if (connection != null && connection.ConnectId == listConnections[i])
                    {
                        try
                        {
                            connection.Send(dataWriter, SendOptions.ReliableOrdered);
                        }
                        catch (System.Exception ex)
                        {
                            if (Main.IsServer)
                            {
                                Server.MM_Server.DebugManager.LogError("connection.Send " + ex.ToString());
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works like the player overload but skips exceptPeer. For example, stored ids [5, 7] with
    /// exceptPeer id 7 reach only connection 5. exceptPeer is read on every id match, so it must be
    /// non-null whenever the player has a live connection.
    /// </summary>
    public static void SendMsg(NetMsg.MsgType msgType, LiteNetLib.NetPeer exceptPeer, NetPlayer player, params string[] data)
    {
        if (player != null && player.isBot)
        {
            return;
        }

        NetMsg.Package pack = PrepearePackage(msgType, data);

        if (player != null)
        {
            NetDataWriter dataWriter = new NetDataWriter();
            try
            {
                dataWriter.Put(pack.data);
            }
            catch (System.Exception ex)
            {
                if (Main.IsServer)
                {
                    Server.MM_Server.DebugManager.LogError("dataWriter.Put " + ex.ToString());
                }
            }
            System.Collections.Generic.List<long> listConnections = new System.Collections.Generic.List<long>();
            if (!string.IsNullOrEmpty(player.listConnections))
            {
                listConnections = Parser.DeParse<System.Collections.Generic.List<long>>(player.listConnections);
            }

            for (int i = 0; i < listConnections.Count; i++)
            {
                foreach (var connection in Server.MM_Server.NetworkManager.GetServer.GetPeers())
                {
                    // The exclusion compares ConnectId values rather than object references, so
                    // any peer object carrying that id is skipped.
                    if (connection != null && connection.ConnectId == listConnections[i] && exceptPeer.ConnectId != connection.ConnectId)
                    {
                        try
                        {
                            connection.Send(dataWriter, SendOptions.ReliableOrdered);
                        }
                        catch (System.Exception ex)
                        {
                            if (Main.IsServer)
                            {
                                Server.MM_Server.DebugManager.LogError("connection.Send " + ex.ToString());
                            }
                        }
                    }
                }
            }
        }
    }

     /// <summary>
     /// Broadcasts one packet to every peer of the server through SendToAll. Unlike the other
     /// overloads, the send here is not wrapped in a try block, so its exceptions reach the caller.
     /// </summary>
     public static void SendMsg(NetMsg.MsgType msgType, params string[] data)
     {
        NetMsg.Package pack = PrepearePackage(msgType, data);

        NetDataWriter dataWriter = new NetDataWriter();
        try
        {
            dataWriter.Put(pack.data);
        }
        catch (System.Exception ex)
        {
            if (Main.IsServer)
            {
                Server.MM_Server.DebugManager.LogError("dataWriter.Put " + ex.ToString());
            }
        }
        Server.MM_Server.NetworkManager.GetServer.SendToAll (dataWriter, SendOptions.ReliableOrdered);
    }

    /// <summary>
    /// Returns a two-element array: [0] is the type number as a string, not parsed to MsgType, and
    /// [1] is a string[] of arguments. For example, "3▲bob▼x" becomes {"3", {"bob","x"}}. A message
    /// sent with no arguments arrives as "3▲", so [1] is {""}, not an empty array. Text without '▲'
    /// makes result[1] throw IndexOutOfRangeException.
    /// </summary>
    public static object[] ReadMsg(NetDataReader reader)
    {
       // The argument is the maximum length GetString will accept for the incoming string.
       string pack = reader.GetString(999999999);

       NetMsg.Package package = new NetMsg.Package();
       package.data = pack;
       package.Decript();

       // This split happens after decryption, so an argument that itself contains '▲' or '▼' comes
       // back cut into extra pieces.
       string[] result = package.data.Split('▲');

       return new object[] { result[0], result[1].Split('▼') };
    }

    /// <summary>
    /// Builds "type▲arg0▼arg1…" and encrypts it. For example, C_CheckName_S with "bob" gives
    /// "3▲bob" before encryption.
    /// </summary>
    private static NetMsg.Package PrepearePackage (NetMsg.MsgType msgType, string[] data)
    {
       string pack = string.Empty;

        // Casting to Int16 writes the number instead of the member name, so an alias and its
        // target produce the same text.
        pack += (Int16)msgType + "▲";

        for (int i = 0; i < data.Length; i++)
        {
           // The first argument gets no leading separator, so n arguments are joined by n-1 '▼'
           // marks. Zero arguments leave only "type▲".
           if (i == 0)
           {
              pack += data[i];
           }
           else
           {
              pack += "▼" + data[i];
            }
        }

       // The type number is encrypted together with the arguments, so a receiver cannot read the
       // type before calling Decript.
       NetMsg.Package package = new NetMsg.Package();
       package.data = pack;
       package.Encript();

       return package;
    }

    }
}
