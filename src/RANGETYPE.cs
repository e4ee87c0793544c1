namespace Lambda 
{
	/// <summary>
	/// Starts at 1, so 0 matches no shape; MAX is 5.
	/// </summary>
	public enum RANGETYPE 
	{
		BOX    = 1,		//長方形
		FAN    = 2,		//扇型 角度
		TARGET = 3,		//少し優しめなBOX
		CIRCLE = 4,		//円
		MAX
	}
}
