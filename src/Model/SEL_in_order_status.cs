namespace Taldaria.Waimai.Model {

	/// <summary>
	/// INIT is 0, so a default value is the just-placed state.
	/// </summary>
	public enum SEL_in_order_status {// 订单状态
		INIT    = 0,	// 已下单
		PROV    = 1,	// 已确认, 不为就餐者下单
		CLOSE   = 2,	// 已付款
		INVALID = 3,	// 已作废
	}
}
