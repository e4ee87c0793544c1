/*
 * Drives an automatic battle routine from a BattleAIData command store. SetData supplies the
 * store. Each Step call does nothing until a store is set; after that it asks the store whether to
 * advance, and if so it passes the store's current command to InvokeCommand before telling the
 * store to invoke it. AutoBattleCommand is the serializable record for one command: its index, the
 * indices of the commands that follow it, a command kind and action kind, a check for the next
 * step, a target side and two values. The remaining helpers build and decode the bit-flag enums
 * that identify a unit by side and squad.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lambda
{
    /// <summary>
    /// 登録キャラを自動的に出撃してくれるシステム
    /// </summary>
    [System.Serializable]
    public class AutoBattleStrategy
    {
        /// <summary>
        /// 自動バトルのコマンド
        /// </summary>
        [System.Serializable]
        public class AutoBattleCommand
        {
            public enum CommandType
            {
                None = 0,   // None
                Action,     // 行動
                Check,      // 確認
                Entry,      // 処理開始
                Exit,       // 処理終了
                Max
            }

            public enum ActionType
            {
                None = 0,               // なし
                Sortie,                 // 出陣
                Move,                   // 移動
                Adventure,              // 冒険
                Tutorial,               // チュートリアル
                CostFix,                // 固有コスト
                ChangeGeneralIndex,     // 総大将・副将交代時の新総大将のインデックス検索
                TurorialImageObject,    // チュートリアル時の余計な部分をマスクするオブジェクト
                Max,                    // 終わり
            }

            [UnityEngine.SerializeField]
            int _index;
            [UnityEngine.SerializeField]
            List<int> _nextIndexs;
            [UnityEngine.SerializeField]
            CommandType _commandType;
            [UnityEngine.SerializeField]
            ActionType _actionType;
            /// <summary>
            /// Uses the AISystem.AIData shape, so AISystem.CheckData can evaluate it.
            /// </summary>
            [UnityEngine.SerializeField]
            AISystem.AIData _nextStepCheckData;
            [UnityEngine.SerializeField]
            ARMY _targetSide;
            [UnityEngine.SerializeField]
            float _value1;
            [UnityEngine.SerializeField]
            float _value2;

            public int index { get { return _index; } set { _index = value; } }
            public List<int> nextIndexs{ get { return _nextIndexs; }set { _nextIndexs = value; } }
            public CommandType commandType { get { return _commandType; } set { _commandType = value; } }
            public ActionType actionType { get { return _actionType; } set { _actionType = value; } }
            public AISystem.AIData nextStepCheckData { get { return _nextStepCheckData; }set { _nextStepCheckData = value; } }
            public ARMY targetSide { get { return _targetSide; }set { _targetSide = value; } }
            public float value1 { get { return _value1; }set { _value1 = value; } }
            public float value2 { get { return _value2; }set { _value2 = value; } }
        }

        [SerializeField]
        // コマンド格納情報
        private BattleAIData _battleAIData;
        /// <summary>
        /// Only ever written by InvokeCommand, which sets it to false.
        /// </summary>
        [SerializeField]
        private bool _isNowProgress;

        public AutoBattleStrategy()
        {
        }

        /// <summary>
        /// データ入力
        /// </summary>
        /// <param name="data"></param>
        public void SetData(BattleAIData data)
        {
            _battleAIData = data;
        }

        /// <summary>
        /// 次に進むかどうか
        /// </summary>
        public void Step()
        {
            // Returns early until SetData has supplied a store, so calling Step before setup does
            // nothing.
            if(_battleAIData == null)
            {
                return;
            }
            // Order matters here: the current command is read and handed to this class before the
            // store's own InvokeCommand runs. This way this class sees the same command the check
            // was made against.
            if(_battleAIData.CheckNext())
            {
                InvokeCommand(_battleAIData.nowStateCommand);
                _battleAIData.InvokeCommand();
            }
        }

        public void CheckInvokeCommand()
        {
        }

        public void InvokeCommand(AutoBattleCommand command)
        {
            _isNowProgress = false;
        }

        /// <summary>
        /// ユニットのユニーク性を保つキー作成
        /// </summary>
        /// <param name="type"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        public int CreateUnitUniqueKey(BitPlayerType type, BitSquadNumber num)
        {
            int key = 0;
            // Combines the two flag enums with bitwise OR. The key is unique only while
            // BitPlayerType and BitSquadNumber use separate bits. For example, a player flag of 16
            // and a squad flag of 2 give 18, and nothing else could produce 18.
            key = (int)(type) | (int)(num);
            return key;
        }

        /// <summary>
        /// キーから部隊の種類を出す
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public BitSquadNumber getSquedNumber(int num)
        {
            // Maps a squad number from 1 to 5 to its flag. 0, negative numbers and anything above
            // 5 give BitSquadNumber.None. It takes a plain squad number, not a key built by
            // CreateUnitUniqueKey.
            switch (num)
            {
                case 1: return BitSquadNumber.First;
                case 2: return BitSquadNumber.Second;
                case 3: return BitSquadNumber.Third;
                case 4: return BitSquadNumber.Fourth;
                case 5: return BitSquadNumber.Fifth;
                default:
                    break;
            }
            return BitSquadNumber.None;
        }

        /// <summary>
        /// キーから陣営の種類を出す
        /// </summary>
        /// <param name="army"></param>
        /// <returns></returns>
        public BitPlayerType getPlayerType(ARMY army)
        {
            // ALLY, ENEMY and NONE map to Player, Enemy and Neutral. Any other ARMY value falls
            // through to BitPlayerType.None.
            switch (army)
            {
                case ARMY.ALLY: return BitPlayerType.Player;
                case ARMY.ENEMY: return BitPlayerType.Enemy;
                case ARMY.NONE: return BitPlayerType.Neutral;
                default:
                    break;
            }
            return BitPlayerType.None;
        }
    }
}
