namespace Taldaria.Waimai.Model {

	/// <summary>
	/// Takeaway orders have a delivered step, so CLOSE is 3 and INVALID is 4, unlike in-store
	/// orders.
	/// </summary>
	public enum SEL_out_order_status {//订单状态
		INIT   = 0,	// 已下单
		PROV   = 1,	// 已确认, 无快递
		DELIV  = 2,	// 已送货
		CLOSE  = 3,	// 已归档
		INVALID= 4,	// 已作废
	}
}
