/*
 * Slots for saved user data, numbered 0 to 3.
 */
namespace Lambda
{
	public enum UserSaveDataType
	{
		DeviceInfo                  = 0,
		SystemSetting               = 1,
		UIHistory                   = 2,
		BattleTempInfo              = 3,
	}
}
