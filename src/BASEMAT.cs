using UnityEngine;


namespace Lambda
{
    /// <summary>
    /// Values run 0 to 3 without gaps; each names an X coordinate.
    /// </summary>
    public enum BASEMAT
    {
        OWNTEAM   = 0,    // →X座標 大隣 ch2
        CURTAIN   = 1,    // →X座標 後ろ幕　　
        FORT      = 2,    // →X座標 砦
        CASTLE    = 3,    // →X座標 城
     
    }
}
