using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
	/// <summary>
	/// The weapon, protector and accessory slots of a hero viewer: each shows the equipped item's
	/// icon and opens that slot's equipment screen when tapped.
	/// </summary>
	public class UIHeroEquipIcons : MonoBehaviour
	{
		[SerializeField] CustomButton[] m_buttons = new CustomButton[0];
		[SerializeField] Image[] m_icons = new Image[0];

		public void SetEnable(bool isEnable)
		{
			foreach (CustomButton button in m_buttons)
			{
				button.interactable = isEnable;
			}
		}

		/// <summary>
		/// Takes the tap actions off the slots and enables them again.
		/// </summary>
		public void InitEquipIconButton()
		{
			foreach (CustomButton button in m_buttons)
			{
				button.onClick.RemoveAllListeners();
			}
			SetEnable(true);
		}

		public void SetEquipIconButtonCallBack(Action weapon, Action protector, Action accessory)
		{
			InitEquipIconButton();
			Action[] actions = { weapon, protector, accessory };
			for (int i = 0; i < m_buttons.Length && i < actions.Length; i++)
			{
				Action action = actions[i];
				m_buttons[i].onClick.AddListener(() => action());
			}
		}

		/// <summary>
		/// Shows the hero's equipment; an empty slot shows its slot picture ("-1" to "-3"), an
		/// equipped item no longer owned the picture "0".
		/// </summary>
		public void setEquipments(HeroInfo hero)
		{
			long[] equipIds = { hero.equipWeaponID, hero.equipArmorID, hero.equipAccessoryID };
			for (int i = 0; i < m_icons.Length && i < equipIds.Length; i++)
			{
				string imageId = (-(i + 1)).ToString();
				if (equipIds[i] != 0)
				{
					EquipItemInfo item = GameManager.getInstance.user.userItemInfo.equipmentList.FirstOrDefault(eq => eq.guid == equipIds[i]);
					imageId = item != null ? item.equipmentId : "0";
				}
				ImageContainer resource = UIResourceStorage.getInstance().getImage(imageId, UIResourceStorage.ImageResourceCategory.EquipmentIcon);
				m_icons[i].sprite = resource.sprite;
				m_icons[i].material = resource.material;
			}
		}
	}
}
