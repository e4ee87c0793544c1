/*
 * Shows how many heroes or how many equipment items the user owns against the upper limit from
 * master data, as "count/limit". create instantiates the prefab with no parent and sets the type.
 * Start calls update once, and update can be called again to refresh. For example, 12 heroes with
 * a limit of 100 shows "12/100".
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace Lambda {
    public class UpperLimitViewer: MonoBehaviour {

		[SerializeField]
		TextMeshProUGUI m_upperLimitTitle;

		[SerializeField]
		TextMeshProUGUI m_upperLimitText;

		const string prefab_path = "Prefabs/UI/UIItem/UpperLimitViewer";


		public enum UpperLimitType {
			Hero,
			Equipment,
		}

		UpperLimitType m_type;

		public static UpperLimitViewer create(UpperLimitType type) {
			// The instance has no parent, so the caller has to place it. The type is set before
			// Start, so the first update uses it.
			GameObject prefab = Resources.Load<GameObject>(prefab_path);

			GameObject obj_clone = Instantiate(prefab);

			var viewer = obj_clone.GetComponent<UpperLimitViewer>();
			viewer.setUpperLimitType(type);
			return viewer;
		}

		

		public void setUpperLimitType(UpperLimitType type) {
			m_type = type;
		}

		void Start() {
			update();
		}

		public void update() {
			// Each case sets its title text and reads the current count and limit. Any other type
			// leaves both texts unchanged.
			switch (m_type) {
				case UpperLimitType.Hero:
					m_upperLimitTitle.text = "武将所持数";

					int nHeroCount = GameManager.getInstance.user.userHeroInfo.heros.Count;
					int nHeroUpperLimit = GameManager.getInstance.master.GetUserHeroUpperLimit();
					m_upperLimitText.text = string.Format("{0}/{1}", nHeroCount, nHeroUpperLimit);
					break;

				case UpperLimitType.Equipment:
					m_upperLimitTitle.text = "装備所持数";

					int nEquipmentCount = GameManager.getInstance.user.userItemInfo.equipmentList.Count;
					int nEquipmentUpperLimit = GameManager.getInstance.master.GetUserEquipmentUpperLimit();
					m_upperLimitText.text = string.Format("{0}/{1}", nEquipmentCount, nEquipmentUpperLimit);
					break;

				default:
					break;
			}
		}
    }
}
