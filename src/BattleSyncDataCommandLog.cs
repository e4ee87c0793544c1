/*
 * Reconciles two clients' battle command logs after a match. Each log, read from a JSON file,
 * lists the commands one client sent and received; every sent command is matched against the other
 * client's received commands by sender Photon ID and send index, giving a pair marked received or
 * not. Pairs from both senders are sorted into one timeline, indexed and counted, and
 * mergeResultFile writes the result as JSON beside the first log. Matching sets isReceived on the
 * command objects of both logs.
 */
using UnityEngine;
using System.Collections.Generic;
using Lambda;
using System.Linq;
using System.IO;
using System;

namespace Lambda
{
    /// <summary>
    /// Serializable with public fields so JsonUtility can write the whole merge result to a file.
    /// </summary>
    [System.Serializable]
    public class BattleSyncCommandLogMerge
    {
        public BattleSyncCommandStatistics statistics;
        public BattleMatchingRoomInfo roomInfo;
        /// <summary>
        /// Sorted by send timestamp, then send index; each pair's index is its position here.
        /// </summary>
        public BattleSyncCommandPair[]  cmdPairs;
    }

    [System.Serializable]
    public class BattleSyncCommandStatistics
    {
        /// <summary>
        /// Filled with the sum of both clients' send counts, not their receive counts.
        /// </summary>
        public int receivedCount_All;
        public int sendCount_user1;
        public int sendCount_user2;
        public int receiveCount_All;
        public int receiveCount_user1;
        public int receiveCount_user2;
        public int unReceivedCount;
        /// <summary>
        /// Positions in cmdPairs of the pairs whose send had no matching receive on the other
        /// client.
        /// </summary>
        public int[] unreceiveIndies;
    }

    [System.Serializable]
    public class BattleSyncCommandPair
    {
        public int index; // 元のインデックスを記述する
        public bool isReceived;
        public BattleSyncCommand send;
        public BattleSyncCommand receive;
    }

    [System.Serializable]
    public class BattlSyncDataCommandLog
    {
        public string battleRoomProperties;
        public BattleMatchingRoomInfo roomInfo;
        public BattleSyncCommand[] commands_receive;
        public BattleSyncCommand[] commands_send;

        /// <summary>
        /// Returns null when the two logs' room info differs. Each log's sends are checked against
        /// the other log's receipts, so log1's sends meet log2's receive dictionary and the
        /// reverse. When ignoreReceiveInfo is true, a matched pair still gets isReceived true and
        /// the receiver ID copied, but pair.receive stays null, so the receive side is left out of
        /// the output.
        /// </summary>
        public static BattleSyncCommandLogMerge GetMergeHostAndGuestCommandSendLog(BattlSyncDataCommandLog log1,BattlSyncDataCommandLog log2 , bool ignoreReceiveInfo)
        {
            if( !log1.roomInfo.IsSameData(log2.roomInfo , true) )
            {
                return null;
            } 
            List<BattleSyncCommand> cmdList_send1 = new List<BattleSyncCommand>(log1.commands_send);
            List<BattleSyncCommand> cmdList_send2 = new List<BattleSyncCommand>(log2.commands_send);
            // Keyed by sender ID and send index; Dictionary.Add throws if one receive log holds
            // two commands with the same key.
            Dictionary<string, BattleSyncCommand> cmdDict_receive1 = new Dictionary<string, BattleSyncCommand>();
            Dictionary<string, BattleSyncCommand> cmdDict_receive2 = new Dictionary<string, BattleSyncCommand>();

            List<BattleSyncCommandPair> cmdPairs = new List<BattleSyncCommandPair>();

            for(int i = 0; i < log1.commands_receive.Length; i++ )
            {
                BattleSyncCommand send = log1.commands_receive[i];
                string key = GetCommandSendInfoKey(send);
                cmdDict_receive1.Add(key, send);
            }
            for (int i = 0; i < log2.commands_receive.Length; i++)
            {
                BattleSyncCommand send = log2.commands_receive[i];
                string key = GetCommandSendInfoKey(send);
                cmdDict_receive2.Add(key, send);
            }

            //Send =>Receive

            for(int i = cmdList_send1.Count - 1; i >= 0; i--)
            {
                BattleSyncCommandPair pair = new BattleSyncCommandPair();
                BattleSyncCommand cmd_send1 = cmdList_send1[i];
                string key = GetCommandSendInfoKey(cmd_send1);
                if (cmdDict_receive2.ContainsKey(key))
                {
                    cmd_send1.isReceived = true;
                    cmdDict_receive2[key].isReceived = true;

                    // Copies the ID of the player who logged the receipt onto the send record, so
                    // the merged send shows where it arrived.
                    cmd_send1.photonReceiverPlayerID = cmdDict_receive2[key].photonReceiverPlayerID;
                    pair.send = cmd_send1;
                    if (!ignoreReceiveInfo)
                    {
                        pair.receive = cmdDict_receive2[key];
                    }
                    pair.isReceived = true;
                }
                else
                {
                    pair.send = cmd_send1;
                    pair.receive = null;
                    pair.isReceived = false;
                }

                cmdPairs.Add(pair);
            }

            for (int i = cmdList_send2.Count - 1; i >= 0; i--)
            {
                BattleSyncCommandPair pair = new BattleSyncCommandPair();
                BattleSyncCommand cmd_send2 = cmdList_send2[i];
                string key = GetCommandSendInfoKey(cmd_send2);


                if (cmdDict_receive1.ContainsKey(key))
                {
                    cmd_send2.isReceived = true;
                    cmdDict_receive1[key].isReceived = true;

                    cmd_send2.photonReceiverPlayerID = cmdDict_receive1[key].photonReceiverPlayerID;
                    pair.send = cmd_send2;
                    if (!ignoreReceiveInfo)
                    {
                        pair.receive = cmdDict_receive1[key];
                    }
                    pair.isReceived = true;
                }
                else
                {
                    pair.send = cmd_send2;
                    pair.receive = null;
                    pair.isReceived = false;
                }

                cmdPairs.Add(pair);
            }

            // Orders by send timestamp; ties fall back to send index, e.g. two sends at timestamp
            // 500 with indices 4 and 2 put index 2 first.
            cmdPairs.Sort((a,b) => {
                if(a.send.header.sendTimeStamp == b.send.header.sendTimeStamp)
                {
                    return a.send.header.sendIndex - b.send.header.sendIndex;
                }

                return a.send.header.sendTimeStamp - b.send.header.sendTimeStamp; });

            BattleSyncCommandStatistics st = new BattleSyncCommandStatistics();
            // A null array counts as zero commands.
            st.sendCount_user1 = log1.commands_send == null ? 0 : log1.commands_send.Length;
            st.sendCount_user2 = log2.commands_send == null ? 0 : log2.commands_send.Length;
            st.receiveCount_user1 = log1.commands_receive == null ? 0 : log1.commands_receive.Length;
            st.receiveCount_user2 = log2.commands_receive == null ? 0 : log2.commands_receive.Length;
            st.receivedCount_All = st.sendCount_user1 + st.sendCount_user2;
            st.receiveCount_All = st.receiveCount_user1 + st.receiveCount_user2;

            BattleSyncCommandLogMerge m = new BattleSyncCommandLogMerge();
            m.roomInfo = log1.roomInfo;
            m.cmdPairs = cmdPairs.ToArray();
            m.statistics = st;

            //pair.isReceived = false;の統計を作る
            List<int> unReceiveIndies = new List<int>();
            for(int i = 0; i < cmdPairs.Count; i++ )
            {
                // The index is assigned after sorting, so it refers to the merged order rather
                // than to either client's list.
                cmdPairs[i].index = i;
                if( !cmdPairs[i].isReceived )
                {
                    unReceiveIndies.Add(i);
                }
            }
            st.unreceiveIndies = unReceiveIndies.ToArray();
            st.unReceivedCount = unReceiveIndies.Count;

            return m;
        }

        private static string GetCommandSendInfoKey(BattleSyncCommand cmd)
        {
            // E.g. sender ID 2 and send index 15 give "2_15"; the separator keeps IDs 1 and 25
            // distinct from 12 and 5.
            return cmd.header.photonSenderPlayerID + "_" + cmd.header.sendIndex;
        }

        /// <summary>
        /// Returns the path of the written merge file, or null when the two logs belong to
        /// different rooms; nothing is written in that case.
        /// </summary>
        public static string mergeResultFile( string cmdLog1Path , string cmdLog2Path , bool ignoreReceiveInfo)
        {
            BattlSyncDataCommandLog cmd1 = JsonUtility.FromJson<BattlSyncDataCommandLog>(FileUtility.ReadText(cmdLog1Path, System.Text.Encoding.UTF8)); 
            BattlSyncDataCommandLog cmd2 = JsonUtility.FromJson<BattlSyncDataCommandLog>(FileUtility.ReadText(cmdLog2Path, System.Text.Encoding.UTF8));

            BattleSyncCommandLogMerge cmdMerge = GetMergeHostAndGuestCommandSendLog(cmd1, cmd2 , ignoreReceiveInfo);
            if (cmdMerge == null)
            {
                return null;
            }

            string dirPath = Path.GetDirectoryName(cmdLog1Path) ;
            // The file name carries the local time down to milliseconds, so repeated merges in one
            // directory get separate files.
            string logFile = dirPath + "/BattleAllCmdMerge_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".log";

            FileUtility.WriteText(logFile, JsonUtility.ToJson(cmdMerge), System.Text.Encoding.UTF8);

            return logFile;

        }
    }
}
