/*
 * Command with request fields for a check index, time range and retry count, plus response fields
 * with a count, processed time, view data and commands.
 */
using System;

namespace Lambda
{
    //this one comes from server
    [Serializable]
    public class SyncCommandsCommand : NetWorkCommandBase
    {
        //request
        public int request_checkIndex;
        public int request_checkTimeBegin;
        public int request_checkTimeEnd;
        public int request_retryTimes;

        //response
        public int response_Count;
        public int response_processedTime;

        public Battle.ViewData.BattleViewUpdateData battleViewData;
        
        public BattleSyncCommand[] commands;

    }
}
