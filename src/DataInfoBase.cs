using System;

namespace Lambda
{
    /// <summary>
    /// UI用データの基底クラス
    /// </summary>
    [Serializable]
    public class DataInfoBase
    {
    }
}
