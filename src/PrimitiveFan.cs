/*
 * Builds a flat mesh on the local XZ plane that shows a battle range: a ring sector (fan or full
 * circle), a rectangle reaching forward, or a quad taken from four spawn positions. SetInit picks
 * the shape from BattleRangeInfo.m_rangeType, and each Set*Draw method stores its sizes in the
 * public fields and then rebuilds the mesh. If the MeshFilter has not been cached yet, each
 * Set*Draw method calls Start itself first. createFan loads the prefab and material, and then
 * passes the new instance to a callback. Building a fan also turns the object around Y.
 */
namespace Lambda
{
    using System;
    using UnityEngine;

    [RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
    public class PrimitiveFan : MonoBehaviour
    {
        /// <summary>
        /// The last range passed to SetInit.
        /// </summary>
        public BattleRangeInfo m_range;
        private MeshFilter m_meshFilter;

        /// <summary>
        /// A copy of the four vertices of the last spawn-area mesh.
        /// </summary>
        public Vector3[] vartice;

        /// <summary>
        /// For fans these two fields are the outer and inner radius. Box drawing stores the length
        /// in m_radius and the width in m_innerRadius, and spawn drawing stores the two side
        /// lengths of the quad.
        /// </summary>
        public float m_radius = 3f;

        public float m_innerRadius = 1f;

        public float m_angleDegree = 360f;

        /// <summary>
        /// The number of slices in a fan. The mesh has 2·segment+2 vertices.
        /// </summary>
        public int m_segment = 30;

        public RANGETYPE rangeType = RANGETYPE.FAN;

        public static void createFan(Transform parent, Action<GameObject> callback)
        {
            // The clone is renamed to the prefab's name so that it does not end in "(Clone)".
            // SetParent with false keeps its local transform, and the callback runs synchronously
            // before the method returns.
            GameObject fangenerator = (GameObject)LoadManager.load("Prefabs/BattleActor/Fan");
            var firend = Instantiate(fangenerator);
            if (parent != null)
                firend.transform.SetParent(parent, false);
            firend.name = fangenerator.name;

            firend.GetComponent<MeshRenderer>().material = (Material)LoadManager.load("Materials/CircleDraw");
            if (callback != null) callback(firend);
        }

        // Use this for initialization
        private void Start()
        {
            m_meshFilter = GetComponent<MeshFilter>();
        }

        public void SetInit(BattleRangeInfo range)
        {
            m_range = range;
            // Range types other than FAN, BOX and CIRCLE leave the mesh unchanged. FAN and CIRCLE
            // pass an inner radius of 0, which gives a solid sector or disc.
            switch (m_range.m_rangeType)
            {
                case RANGETYPE.FAN:
                    SetFanDraw(range.m_fanAngleDegree, range.m_fanRadius, 0);
                    break;
                case RANGETYPE.BOX:
                    SetAttackBoxDraw(range.attackRange, range.boxWidth);
                    break;
                case RANGETYPE.CIRCLE:
                    SetCircleDraw(range.attackRange, 0);
                    break;
            }
        }

        public void SetFanDraw(float deg, float radius, float innerRadius)
        {
            m_angleDegree = deg;
            m_radius = radius;
            m_innerRadius = innerRadius;
            // Calling Start directly caches the MeshFilter when this runs before Unity has called
            // Start, for example right after instantiation.
            if (m_meshFilter != null) updateFan();
            else
            {
                Start();
                updateFan();
            }
        }

        public void SetCircleDraw(float radius, float innerRadius)
        {
            m_angleDegree = 360f;
            m_radius = radius;
            m_innerRadius = innerRadius;
            if (m_meshFilter != null) updateFan();
            else
            {
                Start();
                updateFan();
            }
        }

        public void SetAttackBoxDraw(float range, float width)
        {
            m_radius = range;
            m_innerRadius = width;
            if (m_meshFilter != null) updateBox();
            else
            {
                Start();
                updateBox();
            }
            // rangeType is set after drawing. SetFanDraw and SetCircleDraw never change rangeType.
            rangeType = RANGETYPE.BOX;
        }

        /// <summary>
        /// 初期位置に線を出す //スポーン位置用
        /// </summary>
        public void SetSpawnDraw(BattleGroundSetting.SpawnArea spawnArea)
        {

            // At least four positions are needed; fewer throw IndexOutOfRangeException.
            var area1 = spawnArea.positions[0];
            var area2 = spawnArea.positions[1];
            var area3 = spawnArea.positions[2];
            var area4 = spawnArea.positions[3];

            // The horizontal position is reset to zero so that the spawn positions, which are used
            // directly as mesh vertices, are not shifted sideways by the object's own position.
            this.gameObject.transform.position = new Vector3(0, gameObject.transform.position.y, 0);


            var hypothesis = (area1 - area4).magnitude;

            var width = (area1 - area2).magnitude;

            // These lengths are only recorded in the range fields. The mesh itself is built from
            // the positions.
            m_innerRadius = hypothesis;
            m_radius = width;

            rangeType = RANGETYPE.BOX;

            if (m_meshFilter == null)
            {
                m_meshFilter = GetComponent<MeshFilter>();
            }
            m_meshFilter.mesh.Clear();

            m_meshFilter.mesh = createNormalBoxMesh(spawnArea);
        }

        [ContextMenu("update Fan")]
        void updateFan()
        {
            m_meshFilter.mesh.Clear();
            m_meshFilter.mesh = createMesh(m_radius, m_innerRadius, m_angleDegree, m_segment);
        }

        [ContextMenu("update Box")]
        void updateBox()
        {
            m_meshFilter.mesh.Clear();
            m_meshFilter.mesh = createBoxMesh(m_radius, m_innerRadius);
        }

        [ContextMenu("update normal")]
        void updateNormalBox()
        {
            // Only clears the mesh; nothing is rebuilt.
            m_meshFilter.mesh.Clear();
        }

        /// <summary>
        /// メッシュ作成
        /// </summary>
        /// <param name="radius">半径</param>
        /// <param name="innerradius">内部の半径</param>
        /// <param name="angledegree">角度</param>
        /// <param name="segment">面の分割数</param>
        Mesh createMesh(float radius, float innerradius, float angledegree, int segment)
        {
            // Example: 30 segments give 62 vertices, stored as outer/inner pairs.
            int dot = ((segment * 2) + 2);//トータルの頂点の数
            Vector3[] vertices = new Vector3[dot];

            float angle_1 = (Mathf.Deg2Rad * angledegree);
            // Angles run from angledegree down to 0 in equal steps, for example 3° per slice for
            // 90° with 30 slices. With x = cos and z = sin, the arc sweeps from local +X toward
            // +Z.
            float angle = angle_1;
            float angle_offset = angle_1 / segment;

            for (int i = 0; i < dot; i = i + 2)
            {
                float cos = Mathf.Cos(angle);
                float sin = Mathf.Sin(angle);

                vertices[i] = new Vector3(radius * cos, 0, radius * sin);//外側
                vertices[i + 1] = new Vector3(innerradius * cos, 0, innerradius * sin);//内側

                angle -= angle_offset;
            }

            int tri_vertices_count = segment * 6;//総三角数の頂点の数
            int[] triangles = new int[tri_vertices_count];

            int tri_idx = 0;
            int arr_idx_offset = 0;
            while (tri_idx < tri_vertices_count)
            {
                // Each slice joins the pair at the current offset to the next pair, using
                // triangles (0,3,1) and (2,3,0) relative to that offset. The offset advances by 2
                // per slice, so 30 slices give 180 indices.
                triangles[tri_idx] = (0 + arr_idx_offset);
                triangles[tri_idx + 1] = (3 + arr_idx_offset);
                triangles[tri_idx + 2] = 1 + arr_idx_offset;

                triangles[tri_idx + 3] = 2 + arr_idx_offset;
                triangles[tri_idx + 4] = 3 + arr_idx_offset;
                triangles[tri_idx + 5] = 0 + arr_idx_offset;

                tri_idx += 6;
                arr_idx_offset += 2;
            }

            Vector2[] uv = new Vector2[dot];
            for (int n = 0; n < dot; n++)
            {
                // Maps the disc of the outer radius onto 0..1 on both axes, centred at 0.5.
                uv[n] = new Vector2(vertices[n].x / radius / 2 + 0.5f, vertices[n].z / radius / 2 + 0.5f);
            }

            float ydeg = m_angleDegree;

            // Both branches equal angle/2 − 90: 60° gives −60, 120° gives −30 and 360° gives 90.
            // Turning the object by that yaw puts the middle of the arc on local +Z. This code
            // reads the field m_angleDegree rather than the parameter, and it overwrites the world
            // rotation.
            if (ydeg < 90f)
            {
                ydeg = -(90f - ydeg) - m_angleDegree * 0.5f;
            }
            else
            {
                ydeg = -(180f - m_angleDegree) * 0.5f;
            }

            this.gameObject.transform.eulerAngles = new Vector3(0, ydeg, 0);
            return new Mesh() { vertices = vertices, triangles = triangles, uv = uv };

        }

        Mesh createNormalBoxMesh(BattleGroundSetting.SpawnArea area)
        {
            int dot = 4;
            Vector3[] vertices = new Vector3[dot];

            // Positions are stored in the order 0,3,2,1, so triangles (0,3,2) and (0,2,1) cover
            // positions 0-1-2 and 0-2-3.
            vertices[0] = area.positions[0];
            vertices[1] = area.positions[3];
            vertices[2] = area.positions[2];
            vertices[3] = area.positions[1];

            vartice = vertices;

            int[] triangles = { 0, 3, 2, 0, 2, 1 };
            Vector2[] uv = new Vector2[dot];//UVポジション

            uv[0] = new Vector2(0f, 0);
            uv[1] = new Vector2(1.0f, 0);
            uv[2] = new Vector2(1.0f, 1.0f);
            uv[3] = new Vector2(0, 1f);

            return new Mesh() { vertices = vertices, triangles = triangles, uv = uv };
        }

        /// <summary>
        /// 範囲ボックス
        /// </summary>
        Mesh createBoxMesh(float range, float width)
        {
            int dot = 4;
            Vector3[] vertices = new Vector3[dot];

            // The rectangle starts at localPosition, reaches range units along +Z, and is centred
            // on X. Example: range 4 and width 2 at the origin give (-1,0,0), (1,0,0), (1,0,4) and
            // (-1,0,4).
            Vector3 pos = base.transform.localPosition;

            Vector3 forward = Vector3.forward * range;
            Vector3 side = Vector3.right.normalized * (width / 2);

            vertices[0] = (pos - side);
            vertices[1] = (pos + side);
            vertices[2] = (pos + side + forward);
            vertices[3] = (pos - side + forward);

            int[] triangles = { 0, 3, 2, 0, 2, 1 };
            Vector2[] uv = new Vector2[dot];//UVポジション
            uv[0] = new Vector2(0f, 0);
            uv[1] = new Vector2(1.0f, 0);
            uv[2] = new Vector2(1.0f, 1.0f);
            uv[3] = new Vector2(0, 1f);
            return new Mesh() { vertices = vertices, triangles = triangles, uv = uv };
        }

    }
}
