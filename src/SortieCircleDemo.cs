/*
 * Plays a circular sortie timeline effect tinted by army. initialize uses the first ColorList
 * entry, or the second for ARMY.ENEMY, and applies its two colours to the two sprite renderers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
public class SortieCircleDemo : TimeLineDemoController
{
	[SerializeField][Header("<Setting>")]
	public List<ColorList> m_colorList;

	public SpriteRenderer m_color1;
	public SpriteRenderer m_color2;
	[SerializeField][ReadOnly]
	private ARMY m_army;
	
	[System.Serializable]
	public class ColorList
	{
		public Color view1;
		public Color view2;
	}

	public void initialize(ARMY army)
	{
		m_army = army;
		// 自軍なら青
		ColorList target = m_colorList[0];
		// 敵軍なら赤
		if (m_army == ARMY.ENEMY)
		{
			target = m_colorList[1];
		}
		// 色の設定
		m_color1.color = target.view1;
		m_color2.color = target.view2;
		m_viewObject.SetActive(false);
	}

	public override void play()
	{
		m_viewObject.SetActive(true);
		base.play();
	}

	/// <summary>
	/// Builds the prefab by path with no finish callback, then runs init, initialize and initAfter.
	/// </summary>
	public new static SortieCircleDemo create(ARMY army, System.Action createCallback)
	{
		string path = "Effects/Prefabs/SortieCircle";
		DemoController demo = DemoController.createView(path, createCallback, null);
		demo.init();
		SortieCircleDemo setInfo = (SortieCircleDemo)demo;
		setInfo.initialize(army);
		demo.initAfter();
		return setInfo;
	}
}
}
