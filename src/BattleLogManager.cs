/*
 * An empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace Lambda
{
	public class BattleLogManager : MonoBehaviour {

	}
}
