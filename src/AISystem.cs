/*
 * Holds serializable AI condition data and the static predicates that test it. AISystem.AIData
 * pairs a CheckType with two floats. CheckData interprets that data, but only for Time: it
 * compares value1 plus a caller-supplied offset against BattleMain.timeLastViewUpdate_Seconds.
 * ActorAI keeps a list of AIData lists, starting with one empty inner list, plus a list of sortie
 * point indices. The two ratio helpers turn a current and a maximum value into a percentage and
 * compare it with a threshold.
 */
using System.Collections.Generic;

namespace Lambda
{
    public class ActorAI
    {
        [UnityEngine.SerializeField]
        List<List<AISystem.AIData>> _datas;

        // ゲージされた時におけるダイバー出撃位置のインデックス
        [UnityEngine.SerializeField]
        List<int> _sortiePointIndex;

        public ActorAI()
        {
            // Seeds _datas with one empty inner list, so index 0 exists as soon as the object is
            // built.
            List<AISystem.AIData> firstList = new List<AISystem.AIData>();
            _datas = new List<List<AISystem.AIData>>();
            _datas.Add(firstList);
        }


    }


    [System.Serializable]
    public class AISystem
    {
        [System.Serializable]
        public struct AIData
        {
            public CheckType type;
            public float value1;
            public float value2;

            public AIData(CheckType t, float v1, float v2)
            {
                type = t;
                value1 = v1;
                value2 = v2;
            }
        }

        public enum CheckType
        {
            None = 0,
            Time, //時間
            Max
        }

        public List<AIData> _datas;

        public AISystem()
        {
        }

        public static bool CheckData(AIData data,BattleActorInfo ownerInfo,float value)
        {
            // Time check example: value1 10 and value 5 give 15, so this is true only once the
            // last view update time is past 15 seconds. None, Max and any other type return false.
            switch (data.type)
            {
                case CheckType.Time:
                    {
                        float timeTemp = data.value1;
                        float plusTimeTemp = value;
                        timeTemp += plusTimeTemp;
                        return timeTemp < BattleMain.timeLastViewUpdate_Seconds;
                    }
                default:
                    break;
            }

            return false;
        }

        public static bool CheckComparison( float value1, float value2)
        {
            return value1 < value2;
        }

        public static bool CheckRatio_UP(float ratio, float nowPoint, float maxPoint)
        {
            // The ratio is a percentage. For example, nowPoint 30 of maxPoint 120 gives 25.
            // CheckRatio_UP with ratio 25 is then false because it uses a strict >, while
            // CheckRatio_DOWN with ratio 25 is true because it uses <=. The two are never both
            // true for the same inputs.
            float ratioFloat = (nowPoint / maxPoint) * 100;
            return ratioFloat > ratio;
        }

        public static bool CheckRatio_DOWN(float ratio, float nowPoint, float maxPoint)
        {
            float ratioFloat = (nowPoint / maxPoint) * 100;
            return ratioFloat <= ratio;
        }
    }

    public class OwnerAI
    {
        public OwnerAI()
        {

        }
    }
}
