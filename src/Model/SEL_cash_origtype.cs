namespace Taldaria.Waimai.Model {

	/// <summary>
	/// HAND is 0, so an unset field reads as a hand entry.
	/// </summary>
	public enum SEL_cash_origtype {	// 钱款来源类型
		HAND    = 0,		// 手工往来
		RECVPAY = 1,		// 往来转账
		INORDER = 2,		// 店内点餐
		OUTORDER= 3,		// 外卖订单
	}
}
