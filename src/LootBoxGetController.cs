/*
 * Timeline control hook that sets isOpen when its control clip starts. SetTime and
 * OnControlTimeStop do nothing, and isSuccess is never changed here.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Lambda
{
    public class LootBoxGetController : MonoBehaviour , ITimeControl
	{
        public bool isOpen = false;
		public bool isSuccess = false;

        public void SetTime( double time )
		{
        }

		public void OnControlTimeStart()
		{
			isOpen = true;
		}

		public void OnControlTimeStop()
		{
		}
	}
}
