/*
 * Fills one hero panel from either an owned hero or a master row. Every setCharacterInfo path ends
 * in show, which writes name, level, attack and force, and hands the master row to each
 * information icon. The owned-hero path takes level and status from the HeroInfo and turns the
 * equipment icons on. The master path shows level 1 with master status and hides them. setUnknown
 * masks every text and passes null to the icons.
 */
using TMPro;
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// Panel showing one hero: name, level, attack and force, its information icons and its
	/// equipment. A user's hero shows its own level and equipment; a master hero shows level 1
	/// without equipment.
	/// </summary>
	public class UIHeroInfomationsViewer : MonoBehaviour
	{
		const string UnknownText = "？？？";

		[SerializeField] TextMeshProUGUI m_nameText = null;
		[SerializeField] TextMeshProUGUI m_levelText = null;
		[SerializeField] TextMeshProUGUI m_attackText = null;
		[SerializeField] TextMeshProUGUI m_forceText = null;
		[SerializeField] CharacterInfomationIconBase[] m_infomationIcons = new CharacterInfomationIconBase[0];
		[SerializeField] UIHeroEquipIcons m_equipIcons = null;

		public UIHeroEquipIcons equipIcons
		{
			get { return m_equipIcons; }
		}

		public void setCharacterInfo(long userHeroGuid)
		{
			// The hero is looked up by guid and then its master row by characterID; both must
			// exist because show reads charaInfo.name1.
			HeroInfo hero = GameManager.getInstance.user.userHeroInfo.getHero(userHeroGuid);
			MasterCharacterInfo master = GameManager.getInstance.master.getCharacterInfo(hero.characterID);
			show(master, hero.level, hero.getCharactorStatusFromLevel(hero.level));
			m_equipIcons.gameObject.SetActive(true);
			m_equipIcons.setEquipments(hero);
		}

		public void setCharacterInfo(string characterId)
		{
			setCharacterInfo(GameManager.getInstance.master.getCharacterInfo(characterId));
		}

		/// <summary>
		/// charaInfo must be non-null here, because its characterID is read before show runs.
		/// </summary>
		public void setCharacterInfo(MasterCharacterInfo charaInfo)
		{
			show(charaInfo, 1, GameManager.getInstance.master.getCharactorStatusFromLevel(charaInfo.characterID, 1));
			m_equipIcons.gameObject.SetActive(false);
		}

		public void setUnknown()
		{
			m_nameText.text = UnknownText;
			m_levelText.text = UnknownText;
			m_attackText.text = UnknownText;
			m_forceText.text = UnknownText;
			setIcons(null);
			m_equipIcons.gameObject.SetActive(false);
		}

		void show(MasterCharacterInfo charaInfo, int level, CharactorStatus status)
		{
			m_nameText.text = charaInfo.name1;
			m_levelText.text = level.ToString();
			m_attackText.text = status.m_attackPower.ToString();
			m_forceText.text = status.m_force.ToString();
			setIcons(charaInfo);
		}

		void setIcons(MasterCharacterInfo charaInfo)
		{
			// Every icon receives the same row, null included; an empty icon array simply does
			// nothing.
			foreach (CharacterInfomationIconBase icon in m_infomationIcons)
			{
				icon.setCharacter(charaInfo);
			}
		}
	}
}
