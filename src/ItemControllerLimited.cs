/*
 * Limits an InfiniteScroll list to a fixed number of items. After the scroll sets up its items it
 * calls OnPostSetupItems, which subscribes OnUpdateItem and stretches the content along the scroll
 * axis to fit max items. OnUpdateItem then hides any recycled row whose index falls outside that
 * limit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Lambda;

[RequireComponent(typeof(InfiniteScroll))]
public class ItemControllerLimited : UIBehaviour, IInfiniteScrollSetup
{
	[SerializeField] bool m_bElastic;
    [SerializeField, Range(1, 999)] int max = 30;

    public void setMax(int max)
    {
        this.max = max;
    }

    public void OnPostSetupItems()
    {
        var scroll = GetComponent<InfiniteScroll>();

        scroll.onUpdateItem.AddListener(OnUpdateItem);


        if (m_bElastic == true)
        {
            GetComponentInParent<ScrollRect>().movementType = ScrollRect.MovementType.Elastic;
        }

        //上限に合わせて縦幅か横幅を整える
        var trans = GetComponent<RectTransform>();
        var size = trans.sizeDelta;
        if(scroll.direction == InfiniteScroll.Direction.Horizontal)
        {
            // Content length is item size times the cap, so itemScale 100 and max 30 give 3000
            // along x.
            size.x = scroll.itemScale * max;
        }
        else
        {
            size.y = scroll.itemScale * max;
        }

        trans.sizeDelta = size;
    }

    // スクロールビューの更新処理
    public void OnUpdateItem(int itemCount, GameObject obj, Lambda.DataInfoBase[] equipItemList)
    {
        // Indices below 0, or at max and above, are hidden, so with max 30 only rows 0 to 29 are
        // filled.
        if (itemCount < 0 || itemCount >= max)
        {
            obj.SetActive(false);
        }
        else
        {
            obj.SetActive(true);
            var column = obj.GetComponentInChildren<UIItemIconColumn>();
            column.updateItem(itemCount, equipItemList);
        }
    }
}
