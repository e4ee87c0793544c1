/*
 * Shows or hides a badge object and writes a count into its label. Each setter does nothing when
 * its reference is unassigned, so either part may be left out.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// UIMyPageBadge.cs
/// クラフト出来る数を見せるバッヂ
/// </summary>
public class UIMyPageBadge : MonoBehaviour
{
    //マイページの画像をここにセットする
    [Header("<SetObj>")]
    [SerializeField] private GameObject m_badge;
    
    [SerializeField] private TextMeshProUGUI m_count;
    
    public void activeBadge(bool isActive)
    {
        if(m_badge != null)
        {
            m_badge.SetActive(isActive);
        }
    }
    public void setCount(int count)
    {
        if(m_count != null)
        {
            m_count.text = count.ToString();
        }
    }
}
