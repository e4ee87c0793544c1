using System.Collections.Generic;
using System.Linq;

namespace Lambda
{
	/// <summary>
	/// The story episode the user is playing and where in its run they are.
	/// </summary>
	[System.Serializable]
	public class OnProgressStoryInfo
	{
		/// <summary>
		/// A run goes: opening scenario, briefing, battle, back on my page, closing scenario,
		/// result, then out of the story.
		/// </summary>
		public enum OnProgress
		{
			FirstAdv,
			InBriefing,
			InBattle,
			InResult,
			AfterResult,
			LaterAdv,
			FirstBackMypage,
			OutStory,
		}

		public string episodeId;
		public string battleId;
		public OnProgress onProgress = OnProgress.OutStory;

		/// <summary>
		/// 1 and 2 mark the prologue battles; 0 is a normal story run.
		/// </summary>
		public int onTutorial;

		/// <summary>
		/// The run's three mission results.
		/// </summary>
		public List<bool> listMissionClear = new List<bool>();

		/// <summary>
		/// Puts the run's result into the user's story list. A clear marks the episode cleared and
		/// adds the missions achieved; clears are never taken back. A lost run's mission results
		/// are dropped, so a retry starts with none.
		/// </summary>
		public void updateUserStoryProgress(bool isClear)
		{
			if (!isClear)
			{
				listMissionClear = new List<bool> { false, false, false };
				return;
			}
			List<UserStoryInfo> stories = GameManager.getInstance.user.userStoryList;
			UserStoryInfo story = stories.FirstOrDefault(x => x.episodeId == episodeId);
			if (story == null)
			{
				story = new UserStoryInfo();
				story.episodeId = episodeId;
				stories.Add(story);
			}
			story.isClear = true;
			story.isMissionClear1 |= missionClear(0);
			story.isMissionClear2 |= missionClear(1);
			story.isMissionClear3 |= missionClear(2);
		}

		bool missionClear(int index)
		{
			return listMissionClear != null && listMissionClear.Count > index && listMissionClear[index];
		}
	}
}
