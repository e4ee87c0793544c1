/*
 * Shows a character's area name as text, using the NONE entry of the area-name table when the
 * character is unknown.
 */
using UnityEngine;
using TMPro;

namespace Lambda
{
	public class CharacterAreaIcon : CharacterInfomationIconBase
	{
		[SerializeField]
		TextMeshProUGUI m_areaText = null;

		protected override void setUnknownIcon()
		{
			m_areaText.text = LambdaCommon.dicAreaName[AREAID.NONE];
		}

		protected override void updateIcon(MasterCharacterInfo charaInfo)
		{
			m_areaText.text = LambdaCommon.dicAreaName[charaInfo.area];
		}
	}
}
