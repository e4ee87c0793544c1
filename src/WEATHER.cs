/*
 * Weather kinds with implicit values 0 to 2.
 */
using UnityEngine;

namespace Lambda {
	//天候-----------------------------------------------------
	public enum WEATHER
	{
		RAIN,
		SNOW,
		HEAVYRAIN
	}
}
