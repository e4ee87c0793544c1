using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// Base of the small parts of a hero viewer that show one fact of a hero (e.g. its area);
	/// UIHeroInfomationsViewer hands each the hero shown, or null for an unknown one.
	/// </summary>
	public class CharacterInfomationIconBase : MonoBehaviour
	{
		public void setCharacter(MasterCharacterInfo charaInfo)
		{
			if (charaInfo == null)
			{
				setUnknownIcon();
			}
			else
			{
				updateIcon(charaInfo);
			}
		}

		protected virtual void setUnknownIcon()
		{
		}

		protected virtual void updateIcon(MasterCharacterInfo charaInfo)
		{
		}
	}
}
