/*
 * Each frame moves Pointer to where the line from StartPoint along its forward direction meets
 * Plane, using t = (N·Q − N·P0) / (N·n).
 */
using UnityEngine;

public class CalculateIntersection : MonoBehaviour
{
    public GameObject StartPoint;
    public GameObject Plane;
    public GameObject Pointer;

    private void Update()
    {

        Vector3 N = Plane.transform.up; // 平面の法線ベクトル（上方向）
        Vector3 Q = Plane.transform.position; // 平面上の任意の点　
        Vector3 P0 = StartPoint.transform.position; // 始点
        Vector3 n = StartPoint.transform.forward; // 直線の方向ベクトル

        // 内積
        float qn = Vector3.Dot(N, Q);
        float pn = Vector3.Dot(N, P0);
        float nn = Vector3.Dot(N, n);
        // A direction parallel to the plane gives no single crossing point, so Pointer stays where
        // it was.
        if (Mathf.Approximately(nn, 0f)) return;

        Vector3 Unknown = P0 + (qn - pn) / nn * n;

        Pointer.transform.position = Unknown;
    }
}
