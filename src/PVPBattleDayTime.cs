/*
 * Parses a start and end time-of-day string, split on the separator, into two DateTimes on the
 * current date, and checks whether a moment falls inside that inclusive range.
 */
namespace Lambda
{
	using System;
	using UnityEngine;

	/// <summary>
	/// PVP対戦時間を表すクラス.
	/// </summary>
	public class PVPBattleDayTime
	{
		public DateTime startTime;
		public DateTime endTime;

		public static PVPBattleDayTime ParseBattleDayTime(string timeString, string seperator = "-")
		{
			string[] timeArray = timeString.Split(new string[] { seperator }, StringSplitOptions.RemoveEmptyEntries);
			PVPBattleDayTime timeBlock = new PVPBattleDayTime();

			timeBlock.startTime = DateTime.Parse(timeArray[0]);

			// DateTime.Parse throws on 24:00, so it becomes 23:59 plus one minute, which is
			// midnight at the start of the next day.
			if (timeArray[1].Equals("24:00"))
			{
				timeBlock.endTime = DateTime.Parse("23:59").AddMinutes(1.0);
			}
			else
			{
				timeBlock.endTime = DateTime.Parse(timeArray[1]);
			}

			return timeBlock;
		}

		public bool IsInBattleTime(DateTime checkTime)
		{
			if (checkTime.Ticks >= this.startTime.Ticks && checkTime.Ticks <= this.endTime.Ticks)
			{
				return true;
			}
			return false;
		}
	}
} // namespace Lambda
