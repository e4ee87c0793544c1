/**
 * @file MapUtility.cs
 * @brief Map表示時に計算でのユーティリティ
 */

namespace Lambda
{
    using System;
    using UnityEngine;

    public class MapUtility
    {
        [Serializable]
        public class LatLon
        {
            public double lat = 0;         //緯度
            public double lon = 0;          //経度
            public bool isInit = false;     //初期化

            public LatLon(double la = 0, double lo = 0)
            {
                lat = la;
                lon = lo;
            }

            public void setPosition(double la, double lo)
            {
                lat = la;
                lon = lo;
            }
        }
        private const double googleMapScale = 0.078125;
        private const double planeScale = 3.0000000447034836;

        //ユニティの1メートルあたりの拡大倍率をZOOMLEVEL18に合わせました。

        /// <summary>
        /// 経度緯度をpos空間座標に変換 zoomレベル18固定
        /// </summary>
        public static Vector3 simpleLatLontoXY(double lat, double lon, double baseLat, double baseLon)
        {
            //比率を出す
            double tileSize = Math.Pow(2, 18);
            // offset works out to 0.0390625. simmpleXYtoLatLon uses the same factors.
            double offset = googleMapScale * 0.5;


            // The longitude difference scales linearly. The latitude difference is taken between
            // the Asinh(tan(lat)) values, which are the Mercator y of each latitude, so equal
            // steps north grow with latitude. The result is relative to the base point, with X
            // east, Z north and Y always 0.
            double mercatorX = 0.709505 * tileSize * (lon - baseLon) * offset;
            double mercatorY = 40.743664 * tileSize * (Asinh(Math.Tan(lat * Math.PI / 180)) - Asinh(Math.Tan(baseLat * Math.PI / 180))) * offset;


            return new Vector3((float)(mercatorX * MapUtility.planeScale), 0, (float)(mercatorY * MapUtility.planeScale));
        }

        //シンプル経度緯度に変換
        public static LatLon simmpleXYtoLatLon(Vector3 pos, double baseLat, double baseLng)
        {

            //この値はマジック値 プレーンの大きさが30の時に
            //フィールドの中心から中心に向かって1mづつ進んでいるので
            //それを現実世界に合わせるための数値です
            pos.x *= 3;
            // Vector3 is a struct passed by value, so scaling pos here leaves the caller's vector
            // unchanged.
            pos.z *= 3;

            //比率を出す
            double tileSize = Math.Pow(2, 18);
            double offset = googleMapScale * 0.5;

            // Longitude comes back by dividing x by the X factor and adding the base. Latitude
            // goes back through sinh and atan, undoing the Asinh(tan) step.
            double pos_lon = pos.x / (0.709505 * tileSize * offset) + baseLng;

            double pos_lat = Math.Atan(Math.Sinh(pos.z / (40.743664 * tileSize * offset) + Asinh(Math.Tan(baseLat * Math.PI / 180)))) / (Math.PI / 180);

            return new LatLon(pos_lat, pos_lon);
        }

        /// <summary>
        /// 一定以上の移動であることを確認
        /// </summary>
        public static bool MoveNormDistance(LatLon basePosition, LatLon nowPosition)
        {
            // The distance is measured in raw degrees, treating lat and lon as plane coordinates,
            // and it must be strictly greater than the threshold.
            double minDist = 0.0007126136;     //Map　zoomlebel補正済み

            float dis2 = Vector2.Distance(new Vector2((float)basePosition.lat, (float)basePosition.lon), new Vector2((float)nowPosition.lat, (float)nowPosition.lon));
            return (dis2 > minDist);
        }

        /// <summary>
        /// 距離に沿ったLatLonデータを返す(※2点での参考距離=scale)
        /// </summary>
        public static LatLon GetDistanseLatLon(float distanse, double baseLat, double baseLng)
        {
            //経度緯度は位置を表す軸なので基本振れ幅は２
            double scaleLat = 0.0090133729745762;
            double scaleLon = 0.010966404715491394;

            LatLon norm_latlon = null;

            // The same distance is applied to both axes with separate factors, so the point moves
            // diagonally. A distance of 0 returns the base point, and negative values move the
            // other way.
            norm_latlon = new LatLon(baseLat + (scaleLat * distanse), baseLng + (scaleLon * distanse));
            return norm_latlon;
        }

        /// <summary>
        ///　シンプルに値を出すクロスポイント
        ///　0がマップの真ん中基準に　width + height/ scale( 2点での距離 ) 座標を表示
        /// </summary>
        public static LatLon[] GetScreenCross(double baseLat, double baseLng)
        {
            //経度緯度は位置を表す軸なので基本振れ幅は２
            double scaleLat = 0.0090133729745762;
            double scaleLon = 0.010966404715491394;

            float widthNum = 0.2f;
            // 0.2 / 960 × 540 = 0.1125. This value is computed only once, so the later change of
            // widthNum to 0.3 affects only the latitude offset of the upper corner.
            float heitenNum = widthNum / 960 * 540;

            LatLon[] cross = new LatLon[2];

            // cross[0] is base − (0.2·scaleLat, 0.1125·scaleLon), and cross[1] is base +
            // (0.3·scaleLat, 0.1125·scaleLon).
            LatLon LowerCentor = new LatLon(baseLat + -widthNum * scaleLat, baseLng + -heitenNum * scaleLon);

            widthNum = 0.3f;

            LatLon UpperCentor = new LatLon(baseLat + widthNum * scaleLat, baseLng + heitenNum * scaleLon);

            cross[0] = LowerCentor;
            cross[1] = UpperCentor;

            return cross;
        }

        /// <summary>
        /// 逆双曲線正弦を求める
        /// </summary>
        private static double Asinh(double x)
        {
            // Computed as ln(x + √(x² + 1)); for example, x = 0 gives 0.
            return Math.Log(x + Math.Sqrt(x * x + 1.0D));
        }



        /// <summary>
        /// Returns the quadrant of pos relative to center, with north as up. Equal longitude counts
        /// as left, and equal latitude counts as down.
        /// </summary>
        public static DIRINMAPTILE getDirectionInMapTile(LatLon pos, LatLon center)
        {
            var ret = DIRINMAPTILE.LUP;

            //右
            if (pos.lon > center.lon)
            {
                //上
                if (pos.lat > center.lat)
                {
                    ret = DIRINMAPTILE.RUP;
                }
                //下
                else
                {
                    ret = DIRINMAPTILE.RDOWN;
                }
            }
            //左
            else
            {
                //上
                if (pos.lat > center.lat)
                {
                    ret = DIRINMAPTILE.LUP;
                }
                //下
                else
                {
                    ret = DIRINMAPTILE.LDOWN;
                }
            }

            return ret;
        }


        public static DIRINMAPTILE getDirectionInMapTile(double tileX,double tileZ)
        {
            // Only the fractional parts matter. An x fraction above 0.5 is right, and a z fraction
            // below 0.5 is up, since tile Y grows southward. Example: 10.7, 3.2 gives RUP. A
            // fraction of exactly 0.5 counts as left and down, and negative inputs give negative
            // fractions that fall to left and up.
            var ret = DIRINMAPTILE.LUP;

            //小数点以下
            var tileXEX = tileX % 1;
            var tileZEX = tileZ % 1;

            //右
            if (tileXEX > 0.5)
            {
                //上
                if (tileZEX < 0.5)
                {
                    ret = DIRINMAPTILE.RUP;
                }
                //下
                else
                {
                    ret = DIRINMAPTILE.RDOWN;
                }
            }
            //左
            else
            {
                //上
                if (tileZEX < 0.5)
                {
                    ret = DIRINMAPTILE.LUP;
                }
                //下
                else
                {
                    ret = DIRINMAPTILE.LDOWN;
                }
            }

            return ret;
        }

        public static Vector2 getLatLonToTilePos(double lat, double lon, int zoom) {
            // The standard Web Mercator tile formula: the integer part is the tile index and the
            // fraction is the position inside that tile. Example: lat 0, lon 0 at zoom 1 gives
            // (1,1). zoom must stay within 0..30 for 1 << zoom to remain a positive int.
            return new Vector2() {
                x = (float)(((lon + 180) / 360 * (1 << zoom))),
                y = (float)((1 - Math.Log(Math.Tan(lat * Math.PI / 180) + 1 / Math.Cos(lat * Math.PI / 180)) / Math.PI) / 2 * (1 << zoom))
            };
        }

        public static LatLon getTilePosToLatLon(double tile_x,double tile_y , int zoom) {
            LatLon ret = new LatLon(0, 0);

            // The inverse of getLatLonToTilePos. Example: tile (1,1) at zoom 1 gives lat 0, lon 0.
            var n = Math.PI - ((2.0d * Math.PI * tile_y) / Math.Pow(2.0, zoom));
            ret.lon = ((tile_x / Math.Pow(2.0, zoom) * 360.0) - 180.0);
            ret.lat = (180.0 / Math.PI * Math.Atan(Math.Sinh(n)));
            return ret;
        }

        /// <summary>
        /// Integer tile indices give the north-west corner of that tile. The division is done in
        /// double, so results match the double overload.
        /// </summary>
        public static LatLon getTilePosToLatLonPos(int tile_x, int tile_y, int zoom) {
            LatLon ret = new LatLon(0, 0);

            var n = Math.PI - ((2.0 * Math.PI * tile_y) / Math.Pow(2.0, zoom));
            ret.lon = ((tile_x / Math.Pow(2.0, zoom) * 360.0) - 180.0);
            ret.lat = (180.0 / Math.PI * Math.Atan(Math.Sinh(n)));
            return ret;
        }

        public static float getDistance(LatLon coord1, LatLon coord2)
        {
            var lat1 = coord1.lat;
            var lon1 = coord1.lon;
            var lat2 = coord2.lat;
            var lon2 = coord2.lon;

            // The latitude and longitude differences, in radians, are weighted by M and N. Both
            // depend on the mean latitude my through W. The two are combined as a Euclidean length
            // and cast to float at the end.
            double my = (Mathf.Deg2Rad * ((lat1 + lat2) / 2.0));
            double dy = (Mathf.Deg2Rad * (lat1 - lat2));
            double dx = (Mathf.Deg2Rad * (lon1 - lon2));

            double sinMySquared = Math.Pow(Math.Sin(my), 2.0);
            double W = 1.0 - 0.00669438 * sinMySquared;
            double M = 6335439.327 / Math.Sqrt(Math.Pow(W, 3.0));
            double N = 6378137 / Math.Sqrt(W);
            double dySquared = Math.Pow((dy * M), 2.0);
            double dxSquared = Math.Pow((dx * N * Math.Cos(my)), 2.0);

            double distance = dySquared + dxSquared;
            distance = (Math.Sqrt(distance));
            return (float)distance;
        }
    }
}
