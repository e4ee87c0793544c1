using UnityEngine;

public class DragPointer : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    //マウスを追いかける仕様に変更
    void Update()
    {
        // Only colliders on the "Map" layer can be hit.
        int mask = LayerMask.GetMask("Map");

        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, mask))
        {
                // Places the marker 100 units above the hit point. When nothing is hit, it stays
                // where it was.
                transform.position = hit.point + new Vector3(0, 100, 0);
        }
    }
}
