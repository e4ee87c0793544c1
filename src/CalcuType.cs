namespace Lambda
{
	public enum CalcuType
	{
		Fixed          = -10,	// 固定値 前回の数値
		NonFixed       = -11,	// 可変 計算が入るもの
		None           =   0,	// 計算なし
		Addition       =   1,   // 足し算
		Subtraction    =   2,   // 引き算
		Multiplication =   3,   // 掛け算
		division       =   4,   // 割り算
		Max            =   5,   // 最大値
	}
}
