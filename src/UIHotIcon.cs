using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
	/// <summary>
	/// A hero card of the battle hand: the hero's face and sortie cost. It is greyed out while the
	/// provisions do not cover the cost, and a used card turns transparent until a new one is drawn.
	/// </summary>
	public class UIHotIcon : MonoBehaviour
	{
		const string Prefab_Path = "Prefabs/UI/Battle/UIHotIcon";

		[SerializeField] Image m_faceImage = null;
		[SerializeField] TextMeshProUGUI m_costText = null;
		[SerializeField] GameObject m_disableMask = null;
		[SerializeField] CanvasGroup m_canvasGroup = null;

		public DDCustomButton m_selectButton;

		/// <summary>
		/// Hand slot of the card; -1 for the next card.
		/// </summary>
		public int hotIconIndex;

		UIBattleFooter m_footer;
		HeroInfo m_hero;

		public static UIHotIcon createHotIcon(GameObject parent, Vector3 localPosition)
		{
			GameObject obj = Instantiate(Resources.Load<GameObject>(Prefab_Path), parent.transform, false);
			obj.transform.localPosition = localPosition;
			return obj.GetComponent<UIHotIcon>();
		}

		/// <summary>
		/// A card only shown, never tapped: the next card.
		/// </summary>
		public void InitNormalIcon()
		{
			m_selectButton.interactable = false;
			m_disableMask.SetActive(false);
		}

		/// <summary>
		/// Shows the hero of the given deck slot; a drawn card (isDraw) becomes visible again.
		/// </summary>
		public void SetBattleActorInfo(int deckIndex, bool isDraw = false)
		{
			m_hero = GameManager.getInstance.battleManager.allyUserData.GetHeroInfo(deckIndex);
			m_faceImage.sprite = GameManager.getInstance.battleManager.resourceManager.getCharImageSmall(m_hero.characterID, m_hero.isAwaken);
			m_costText.text = m_hero.activateCost.ToString();
			if (isDraw)
			{
				SetVisible(true);
			}
		}

		public void SetTapEvent(Action tapEvent)
		{
			m_selectButton.onClick.AddListener(() => tapEvent());
		}

		public void SetFooterObject(UIBattleFooter footer)
		{
			m_footer = footer;
		}

		public void SetVisible(bool isVisible)
		{
			m_canvasGroup.alpha = isVisible ? 1f : 0f;
			m_canvasGroup.blocksRaycasts = isVisible;
		}

		/// <summary>
		/// Greys the card out while the provisions are below its cost.
		/// </summary>
		public void UpdateUI()
		{
			m_disableMask.SetActive(m_hero.activateCost > GameManager.getInstance.battleManager.bringProvisions);
		}
	}
}
