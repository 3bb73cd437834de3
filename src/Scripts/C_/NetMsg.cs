using RUDPNetworking;
using RUDPNetworking.NetworkingUtilites;
using System;

namespace CockFighter
{
    public class NetMsg
    {
        public class Package
        {
            public string data;

            public Package()
            {

            }

            public void Encript()
            {
                string encriptedData = Utilites.Encrypt(this.data, PRIVATE_FOR_DATA);
                this.data = encriptedData;
            }

            public void Decript()
            {
                string decriptedData = Utilites.Decrypt(this.data, PRIVATE_FOR_DATA);
                this.data = decriptedData;
            }
        }

        public static string PRIVATE_FOR_DATA = "REPLACE_WITH_32_CHAR_SECRET_KEY!";
        public enum MsgType
       : byte
        {
            NONE,

        #region SER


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
        S_OpponentSwaped_C
        #endregion
    }
        public static void SendMsg(NetMsg.MsgType msgType, RUDPNetworking.NetPeer reciever, string[] data)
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

     public static void SendMsg(NetMsg.MsgType msgType, NetPlayer player, string[] data)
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

    public static void SendMsg(NetMsg.MsgType msgType, RUDPNetworking.NetPeer block, NetPlayer player, string[] data)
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
                    if (connection != null && connection.ConnectId == listConnections[i] && block.ConnectId != connection.ConnectId)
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

     public static void SendMsg(NetMsg.MsgType msgType, string[] data)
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

    public static object[] ReadMsg(NetDataReader reader)
    {
       string pack = reader.GetString(999999999);

       NetMsg.Package package = new NetMsg.Package();
       package.data = pack;
       package.Decript();

       string[] result = package.data.Split('▲');

       return new object[] { result[0], result[1].Split('▼') };
    }

    private static NetMsg.Package PrepearePackage (NetMsg.MsgType msgType, string[] data)
    {
       string pack = string.Empty;

        pack += (Int16)msgType + "▲";

        for (int i = 0; i < data.Length; i++)
        {
           if (i == 0)
           {
              pack += data[i];
           }
           else
           {
              pack += "▼" + data[i];
            }
        }

       NetMsg.Package package = new NetMsg.Package();
       package.data = pack;
       package.Encript();

       return package;
    }

    }
}
