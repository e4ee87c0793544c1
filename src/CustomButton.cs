/*
 * Screens clicks before the base Button handler runs. It checks the optional app state, a global
 * ignore switch, a per-frame lock shared by all instances and interactability. An accepted click
 * plays the tap sound, sets the lock and then fires onClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CustomButton : Button
{
	public bool m_isUseState;			// アプリの状態によってボタンを有効にするか

	protected static bool ignore = false; //ボタンのタッチ無効化

	public bool m_soundPlay = true;  //タップSE再生フラグ

	public override void OnPointerClick(PointerEventData eventData)
	{
		if(m_isUseState)
		{
			if (!(Lambda.GameManager.getInstance.state.canButtonEvent()))
				return;
		}

		if(ignore){
			return;
		}
		if(progress){
			return;
		}
		if (!IsInteractable())
		{
			return;
		}

		if(m_soundPlay){
			Lambda.SoundManager.PlaySE (Lambda.SE.OK);
		}

		progress = true;

		base.OnPointerClick (eventData);
	}

	/// <summary>
	/// ボタン時の状態が使用するか切り替え
	/// </summary>
	/// <param name="enable"></param>
	public void enableUseState(bool enable)
	{
		m_isUseState = enable;
	}

	public static void SetButtonEventIgnore(bool setIgnore){
		ignore = setIgnore;
	}

	void LateUpdate(){
		progress = false;
	}

	/// <summary>
	/// Static, so the first accepted click in a frame blocks every CustomButton until some
	/// instance's LateUpdate clears it.
	/// </summary>
	protected static bool progress = false;
}
