/*
 * Hero roles with implicit values 0, 1 and 2 in the order shown.
 */
namespace Lambda {
	public enum HEROTYPE {
		ATTACK,DEFENCE,KNOWLEDGE
	}
}
