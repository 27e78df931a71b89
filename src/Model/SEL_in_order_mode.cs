namespace Taldaria.Waimai.Model {

	/// <summary>
	/// ERROR is 0, so an unset mode reads as an error, not a real mode.
	/// </summary>
	public enum SEL_in_order_mode {	// 记账模式
		ERROR   = 0,		// 错误
		BILL1ST = 1,		// 先结算
		EAT1ST  = 2,		// 先吃饭
	}
}
