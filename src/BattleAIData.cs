/*
 * Runs an auto-battle script as a state machine over a dictionary of commands keyed by index.
 * ChangeState points the current command at one entry, and CheckNext advances to a successor
 * chosen from that command's nextIndexs list. InvokeCommand stamps the battle time, and
 * GetCheckParam hands that time to Time-type checks. The constructor calls Init, which empties the
 * dictionary, so commandDatas must be filled and ChangeState called before CheckNext can move
 * anywhere.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Lambda;

namespace Lambda
{
[Serializable]
public class BattleAIData
{
	public BattleAIData()
	{
		Init();
	}

	[SerializeField]
	Dictionary<int, AutoBattleStrategy.AutoBattleCommand> _commandDatas;
	[SerializeField]
	AutoBattleStrategy.AutoBattleCommand _nowStateCommand;
    public AutoBattleStrategy.AutoBattleCommand nowStateCommand { get { return _nowStateCommand; } set { _nowStateCommand = value; } }
	[SerializeField]
	int _nowStateIndex = -1;
    public int nowStateIndex { get { return _nowStateIndex; } set { _nowStateIndex = value; } }
	[SerializeField]
	float _nowCommandInvokeTime = -1;
	[SerializeField]
	int _initStartIndex = -1;
    public int initStartIndex { get { return _initStartIndex; } set { _initStartIndex = value; } }

    public float nowCommandInvokeTime { get { return _nowCommandInvokeTime; } set { _nowCommandInvokeTime = value; } }

	/// <summary>
	/// The current command object is not cleared here, but resetting _nowStateIndex to -1 makes
	/// CheckNext return false until ChangeState runs again.
	/// </summary>
	public void Init(){
		_commandDatas = new Dictionary<int, AutoBattleStrategy.AutoBattleCommand>();
		_nowStateIndex = -1;
		_nowCommandInvokeTime = -1f;
		_initStartIndex = -1;
	}

	/// <summary>
	/// Successors are tried in list order and the first match wins: a non-Check command is taken at
	/// once, and a Check command only if its check data passes. Every index in nextIndexs must be a
	/// key in _commandDatas, or the lookup throws KeyNotFoundException.
	/// </summary>
	public bool CheckNext(){

		if(_nowStateIndex == -1 || _nowStateCommand == null){
			return false;
		}

		if(_nowStateCommand.commandType == AutoBattleStrategy.AutoBattleCommand.CommandType.Exit){
			return false;
		}

		int nextIndex = -1;
		for(int i=0;i<_nowStateCommand.nextIndexs.Count;i++){
			if(_commandDatas[ _nowStateCommand.nextIndexs[i] ].commandType == AutoBattleStrategy.AutoBattleCommand.CommandType.Check){
				AISystem.AIData data = _commandDatas[ _nowStateCommand.nextIndexs[i] ].nextStepCheckData;
				if(AISystem.CheckData( data ,null ,GetCheckParam(data) ) ){
					nextIndex = _nowStateCommand.nextIndexs[i];
					break;
				}
			}else{
				nextIndex = _nowStateCommand.nextIndexs[i];
				break;
			}
		}

		if(nextIndex != -1){
			ChangeState( nextIndex );
			return true;
		}
		return false;
	}

	/// <summary>
	/// The stored index comes from the command's own index field, not from the key passed in.
	/// </summary>
	public void ChangeState(int nextIndex){
		_nowStateCommand = _commandDatas[nextIndex];
		_nowStateIndex = _nowStateCommand.index;
	}

	public void InvokeCommand(){
		_nowCommandInvokeTime = BattleMain.timeLastViewUpdate_Seconds;
	}

	/// <summary>
	/// Before any InvokeCommand, a Time check receives -1, and every other check type always
	/// receives -1.
	/// </summary>
	public float GetCheckParam(AISystem.AIData data){
		switch(data.type){
		case AISystem.CheckType.Time:
			return _nowCommandInvokeTime;
		}
		return -1;
	}

	public Dictionary<int,AutoBattleStrategy.AutoBattleCommand> commandDatas{ get { return _commandDatas; } set { _commandDatas = value; } }
}
}
