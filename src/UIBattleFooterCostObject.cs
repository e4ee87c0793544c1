/*
 * MonoBehaviour giving the battle footer entry points to initialize it and to update a cost value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBattleFooterCostObject : MonoBehaviour
{
    public void SetInit()
    {
    }

    //数値更新
    public void UpdateCost(float max, float now)
    {
    }
    
}
