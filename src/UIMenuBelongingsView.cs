/*
 * Holds Inspector references to the four tab controllers of the belongings menu, read-only from
 * code. The three item tabs share UIMenuBelongingItemController and differ only in the category
 * that UIMenuBelongingsController passes to initialize.
 */
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// 所持品のView
	/// </summary>
	public class UIMenuBelongingsView : MonoBehaviour
	{
		#region SerializeField
		[Header ("SetObj")]
		[SerializeField] private UIMenuEquipmentController _equipmentController;
		[SerializeField] private UIMenuBelongingItemController _localSpecialityController;
		[SerializeField] private UIMenuBelongingItemController _materialController;
		[SerializeField] private UIMenuBelongingItemController _belongingItemController;

		#endregion

		#region property

		public UIMenuEquipmentController equipmentController
		{
			get
			{
				return _equipmentController;
			}
		}

		public UIMenuBelongingItemController localSpecialityController
		{
			get
			{
				return _localSpecialityController;
			}
		}

		public UIMenuBelongingItemController materialController
		{
			get
			{
				return _materialController;
			}
		}

		public UIMenuBelongingItemController belongingItemController
		{
			get
			{
				return _belongingItemController;
			}
		}

		#endregion
	}
}
