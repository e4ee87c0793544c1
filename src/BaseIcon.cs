/*
 * A draggable UI icon: while m_isUpdate is set, dragging moves its RectTransform by twice the
 * pointer movement, and releasing it opens a search dialog chosen by the user's remaining move
 * count.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lambda
{
    public class BaseIcon : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        RectTransform m_rectTransform;
        RectTransform m_resetTransform;

        /// <summary>
        /// Gates both drag handlers; when false, dragging neither moves the icon nor opens a
        /// dialog.
        /// </summary>
        public bool m_isUpdate;

        void Start()
        {
            m_rectTransform = GetComponent<RectTransform>();
            m_resetTransform = m_rectTransform;
        }

        [ContextMenu("Reset")]
        public void ResetTransform()
        {
            m_rectTransform = m_resetTransform;
        }

        //画面Y軸上にいるかどうか
        public bool IsUpScreen()
        {
            // Strictly above zero, so an icon at local y 0 returns false.
            if (m_rectTransform.localPosition.y > 0)
            {
                return true;
            }
            return false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!m_isUpdate)
            {
                return;
            }

            Vector2 currentPos = new Vector2(eventData.delta.x, eventData.delta.y);
            // Doubles the drag delta, so a pointer move of (3, -1) shifts the icon by (6, -2, 0).
            m_rectTransform.localPosition += new Vector3(currentPos.x * 2, currentPos.y * 2, 0);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!m_isUpdate)
            {
                return;
            }

            // Both dialog prefabs are loaded from this folder by appending their names.
            string path = "Prefabs/UI/Search/";
            //ムーブ可能数が0以下だった時のダイアログ表示
            if (GameManager.getInstance.user.userHeadQuarters.moveCount <= 0)
            {
                DialogUtility.ShowSearchDialogView(path + "BaseMoveCountMaxDialog");
            }
            else
            {
                DialogUtility.ShowSearchDialogView(path + "BaseMoveDialog");
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {

        }
    }
}
