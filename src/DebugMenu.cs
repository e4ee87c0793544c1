/*
 * Raises the drag threshold of the EventSystem held by EventSystemManager while this component
 * exists, and sets it to 5 when it is destroyed; nothing changes if no manager instance exists.
 */
using UnityEngine;

public class DebugMenu : MonoBehaviour
{
    void Start()
    {
        // ドラッグ・スワイプ移動とタップの判定に20ピクセル移動したら反応するように調整
        if (EventSystemManager._instance)
        {
            EventSystemManager._instance.gameObject.GetComponent<UnityEngine.EventSystems.EventSystem>().pixelDragThreshold = 20;

        }
    }
    void OnDestroy()
    {
        // ドラッグ・スワイプ移動とタップの判定を5ピクセルに戻す
        if (EventSystemManager._instance)
        {
            EventSystemManager._instance.gameObject.GetComponent<UnityEngine.EventSystems.EventSystem>().pixelDragThreshold = 5;

        }
    }
}
