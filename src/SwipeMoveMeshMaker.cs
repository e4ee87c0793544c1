/*
 * Builds a flat ribbon mesh of width _Width from a start point to the latest point. InitPoint
 * stores the start. SetPoint stores a new end and, through MeshCreate, refills _Points, computes
 * edge points in SetVectors and rebuilds the mesh in CreateMesh. CreateMesh reads the _Sections
 * that SetVectors filled, so it must run after it. The object stays hidden until SetVectors sees
 * at least two points.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class SwipeMoveMeshMaker : MonoBehaviour
{
    public List<Vector3> _Points;
    Section[] _Sections;
 
    [SerializeField] private Vector3 _StartPoint;
    [SerializeField] private Vector3 _LastPoint;
    [SerializeField] private float _Lowdistance;
    public float _Width = 1f;

    /// <summary>
    /// Left and right edge points, one of each per point, refilled on each SetVectors call.
    /// </summary>
    public List<Vector3> _UpperSideSections = new List<Vector3>();
    public List<Vector3> _LowerSideSections = new List<Vector3>();
    
    struct Section
    {
        public Vector3 direction;
        public Vector3 left;
        public Vector3 right;
    }
    
    void Start() 
    {
        SetInit();
    }

    public void SetInit()
    {
        _UpperSideSections = new List<Vector3>();
        _LowerSideSections = new List<Vector3>();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Unity also calls a method named Reset when the component is reset in the editor.
    /// </summary>
    public void Reset()
    {
        _LastPoint = new Vector3(0, 0, 0);
        _StartPoint = new Vector3(0, 0, 0);
        gameObject.SetActive(false);
    }

    public void InitPoint(Vector3 pos)
    {
        _StartPoint = pos;
    }
    

    public void SetPoint(Vector3 pos)
    {
        // An unchanged end point skips the rebuild.
        if (_LastPoint == pos)
        {
            return;
        }
        _LastPoint = pos;
        MeshCreate();
    }
   
    /// <summary>
    /// Rebuilds in the editor whenever inspector values change.
    /// </summary>
    private void OnValidate()
    {
        SetVectors();
        CreateMesh();
    }

    public void MeshCreate()
    {
        _Points.Clear();
        _Points.Add(_StartPoint);
        _Points.Add(_LastPoint);
        SetVectors();
        CreateMesh();
    }
    
    public void SetVectors()
    {
        if (_Points == null || _Points.Count <= 1) return;
        gameObject.SetActive(true);
 
        _Sections = new Section[_Points.Count];
        _UpperSideSections.Clear();
        _LowerSideSections.Clear();
        
        // One direction, from the last point back to the first, is used for every section, so the
        // edges stay parallel even with more than two points. For example, start (0,0,0), end
        // (0,0,10) and width 1 give direction (0,0,-1), normal (1,0,0), and edges at x -0.5 and x
        // 0.5.
        Vector3 direction = _Points[0] - _Points[_Points.Count - 1];
        for (int i = 0; i < _Points.Count; i++)
        {
            _Sections[i].direction = direction;
            _Sections[i].direction.Normalize();
 
            Vector3 normal = Quaternion.AngleAxis(90, new Vector3(0, -1, 0)) * _Sections[i].direction;
 
            _Sections[i].left = _Points[i] - normal * _Width / 2;
            _Sections[i].right = _Points[i] + normal * _Width / 2;
            
            _UpperSideSections.Add(_Sections[i].left);
            _LowerSideSections.Add(_Sections[i].right);
        }
    }
 
    public void CreateMesh()
    {
        if (_Points == null || _Points.Count <= 1) return;
 
        MeshFilter filter = gameObject.GetComponent<MeshFilter>();
 
        // filter.mesh is this filter's own Mesh object; each call clears and reuses it.
        Mesh mesh = filter.mesh;
        mesh.Clear();
        mesh.name = "LaserMesh";
 
        // Each pair of neighbouring points makes one quad of 4 vertices and 2 triangles, so two
        // points give 4 vertices and 6 indices.
        int sectionsCount = _Points.Count - 1;
 
        Vector3[]  vertices = new Vector3[sectionsCount * 4];
        int[]      tri      = new int[sectionsCount * 2 * 3];
        Vector2[]  uvs      = new Vector2[vertices.Length];
 
        for (int i = 0; i < sectionsCount; i++)
        {
            vertices[i * 4]     = _Sections[i].left;
            vertices[i * 4 + 1] = _Sections[i].right;
            vertices[i * 4 + 2] = _Sections[i + 1].left;
            vertices[i * 4 + 3] = _Sections[i + 1].right;
 
            // Each quad maps the whole texture once, across its width and along its length.
            uvs[i * 4]     = new Vector2(0, 0);
            uvs[i * 4 + 1] = new Vector2(1, 0);
            uvs[i * 4 + 2] = new Vector2(0, 1);
            uvs[i * 4 + 3] = new Vector2(1, 1);
        }
 
        int q = 0;
        for (int i = 0; i < sectionsCount; i++)
        {
            // Triangles (1,0,2) and (2,3,1) within a quad share the edge between vertices 1 and 2.
            tri[q++] = i * 4 + 1;
            tri[q++] = i * 4   ;
            tri[q++] = i * 4 + 2;
 
            tri[q++] = i * 4 + 2;
            tri[q++] = i * 4 + 3;
            tri[q++] = i * 4 + 1;
        }
 
        mesh.vertices  = vertices;
        mesh.uv        = uvs;
        mesh.triangles = tri;
    }
    
    

    /// <summary>
    /// Draws the points as black spheres and the edge points as blue spheres.
    /// </summary>
    void OnDrawGizmos()
    {
        if (_Sections == null)
        {
            return;
        }

        Gizmos.color = Color.black;
        for (int i = 0; i < _Sections.Length; i++)
        {
            Gizmos.DrawSphere(_Points[i], 0.1f);
        }
        
        Gizmos.color = Color.blue;
        for (int i = 0; i < _Sections.Length; i++)
        {
            Gizmos.DrawSphere(_Sections[i].left, 0.1f);
            Gizmos.DrawSphere(_Sections[i].right, 0.1f);
        }
    }
}
