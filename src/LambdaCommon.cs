using System.Collections.Generic;

namespace Lambda
{
    public static class LambdaCommon
    {
        /// <summary>
        /// Display name of each area, in the order the sort popup lists them. NONE is the name
        /// shown for an unknown hero; the popup gives it no filter button.
        /// </summary>
        public static readonly Dictionary<AREAID, string> dicAreaName = new Dictionary<AREAID, string>
        {
            { AREAID.NONE, "？？？" },
            { AREAID.HOKKAIDO, "北海道" },
            { AREAID.TOHOKU, "東北" },
            { AREAID.KANTO, "関東" },
            { AREAID.KOSINETSU_HOKURIKU, "甲信越・北陸" },
            { AREAID.CHUBU, "中部" },
            { AREAID.KINKI, "近畿" },
            { AREAID.CHUGOKU, "中国" },
            { AREAID.SIKOKU, "四国" },
            { AREAID.KYUSHU_OKINAWA, "九州・沖縄" },
            { AREAID.OTHER, "ほか" },
        };
    }
}
