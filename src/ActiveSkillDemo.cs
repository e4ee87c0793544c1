/*
 * Builds the special-skill cut-in from its prefab and, before playback starts, puts in the
 * commander's cached cut-in sprite for heroResID and isAwake. When no sprite is cached, the
 * prefab's own image stays.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
	/// <summary>
	/// 奥義のカットイン。総大将のカットイン画像（戦闘の読み込みでキャッシュ済み）を出す。
	/// </summary>
	public class ActiveSkillDemo : BattleCutInDemo
	{
		[Header("<CutIn>")]
		public Image m_cutInImage;

		public static ActiveSkillDemo create(string heroResID, bool isAwake, Action createCallback, Action endCallback)
		{
			return createCutIn<ActiveSkillDemo>("CutIn/Prefabs/ActiveSkill", createCallback, endCallback, (demo) =>
			{
				Sprite cutIn = GameManager.getInstance.battleManager.resourceManager.getCharImageCutIn(heroResID, isAwake);
				if (cutIn != null)
				{
					demo.m_cutInImage.sprite = cutIn;
				}
			});
		}
	}
}
