/*
 * Holds two separate groups of state. The first is three lists of BattleSyncCommand (received,
 * sent, processed) that are created on first access and dropped by ClearBattleCommands. The second
 * is a FIFO queue of BattleCommand, run one at a time. commandUpdate starts the next queued
 * command only when _commandInProgress is false. That flag is set on start and cleared either at
 * once or from an active skill's completion callback, so a skill animation holds back the rest of
 * the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



namespace Lambda{
    public class BattleCommandManager {
        public enum ActionType {
            None,
            ActiveSkill,
            Max
        }
        private List<BattleSyncCommand>	_cmdList_recevied;
		private List<BattleSyncCommand> _cmdList_send;
        private List<BattleSyncCommand>     _cmdList_processed;
        /// <summary>
        /// Each lazy property rebuilds an empty list after ClearBattleCommands has set the field to
        /// null.
        /// </summary>
        public List<BattleSyncCommand>	cmdList_recevied{ get{
				if(_cmdList_recevied==null) {
					_cmdList_recevied = new List<BattleSyncCommand> ();
				}
				return _cmdList_recevied;
			}}
		public List<BattleSyncCommand>	cmdList_send{ get{
				if(_cmdList_send==null) {
					_cmdList_send = new List<BattleSyncCommand> ();
				}
				return _cmdList_send;
			}}
        public List<BattleSyncCommand> cmdList_processed { get {
                if (_cmdList_processed == null)
                {
                    _cmdList_processed = new List<BattleSyncCommand>();
                }
                return _cmdList_processed;
            }
        }

        public void AddProcessBattleCommand(BattleSyncCommand cmd) {
            cmdList_processed.Add(cmd);
            cmd.isProcessed = true;

            // The predicate compares the incoming command's sender, not the list entry's, with the
            // local user id. A sent entry is flagged only when cmd came from the local user; then
            // the first entry with the same sendIndex is taken.
            var sendCmd = cmdList_send.Find(obj => {
                return cmd.header.senderUserId == GameManager.getInstance.user.userInfo.userID && obj.header.sendIndex == cmd.header.sendIndex;
            });
            if(sendCmd != null) {
                sendCmd.isProcessed = true;
            }
        }


        
        /// <summary>
        /// Lists are cleared and also nulled; the properties recreate them on the next access.
        /// </summary>
        public void ClearBattleCommands()
        {
            if (_cmdList_recevied != null)
            {
                _cmdList_recevied.Clear();
                _cmdList_recevied = null;
            }
            if (_cmdList_send != null)
            {
                _cmdList_send.Clear();
                _cmdList_send = null;
            }
            if (_cmdList_processed != null)
            {
                _cmdList_processed.Clear();
                _cmdList_processed = null;
            }
        }

        public void SaveBattleSyncDataCommandLog() {
		}
		public void SendBattleSyncDataChanged(BattleSyncDataType dataType,object changedData) {
		}


        //CommandQueue----------------------
        [SerializeField]
        bool _commandInProgress;

        public bool commandInProgress { get { return _commandInProgress; } }

        [SerializeField]
        Queue<BattleCommand> _commandQueue = new Queue<BattleCommand>();

		[SerializeField]
		BattleManager _battleManager;
		public BattleCommandManager(BattleManager manager){
			_battleManager = manager;
			_commandInProgress = false;
		}

        /// <summary>
        /// Starts at most one command per call, and only when none is running.
        /// </summary>
        public void commandUpdate()
        {
            if (commandInProgress == false)
            {
                int count = CheckCommandCount();
                if (count > 0)
                {

                    InvokeCommand();
                }
            }
        }

        public void InvokeCommand()
        {
            // The flag is raised before Invoke so that handlers which finish at once can lower it
            // again. The queue must not be empty, because Dequeue throws InvalidOperationException
            // on an empty queue.
            _commandInProgress = true;
            Invoke(DequeueCommand());
        }

        public void Invoke(BattleCommand command)
        {
            switch (command.actionType)
            {
                case ActionType.ActiveSkill:
                    if (command.actorInfo != null)
                    {
                        // A dead or standby actor is skipped, and the flag is lowered right away
                        // so the next command can start on a later update.
                        if (command.actorInfo.isDead == false && command.actorInfo.isStandby == false)
                        {
                            GameManager.getInstance.state.setBattleState(StateManager.BATTLESTATE.ACTIVESKILL);
                            // The battle state stays at ACTIVESKILL until this callback restores
                            // NONE and frees the queue.
                            command.actorInfo.ActivateActiveSkill(() =>
                            {
                                GameManager.getInstance.state.setBattleState(StateManager.BATTLESTATE.NONE);
                                _commandInProgress = false;
                            });
                        }
                        else
                        {
                            _commandInProgress = false;
                        }
                    }
                    else
                    {
                    }
                    break;
                default:
                    _commandInProgress = false;
                    break;
            }
        }

        /// <summary>
        /// Only actorInfo is set; ownerActor stays null for commands built here.
        /// </summary>
        public void CreateActiveSkillCommand(BattleActorInfo actorInfo)
        {
            BattleCommand command = new BattleCommand(ActionType.ActiveSkill);
            command.actorInfo = actorInfo;
		
            AddCommand(command);
        }

        public void AddCommand(BattleCommand command)
        {
            _commandQueue.Enqueue(command);
        }

        public BattleCommand DequeueCommand()
        {
            return _commandQueue.Dequeue();
        }

        public void ClearCommand()
        {
			_commandQueue.Clear();
        }

        public bool CheckCommandData()
        {
            if (CheckCommandCount() == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null queue counts as empty.
        /// </summary>
        public int CheckCommandCount()
        {
            if (_commandQueue == null)
            {
                return 0;
            }

            return _commandQueue.Count;
        }
   }
}
