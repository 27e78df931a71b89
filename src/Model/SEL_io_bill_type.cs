namespace Taldaria.Waimai.Model {

	/// <summary>
	/// Starts at 1. IN and OUT have the same numbers as in SEL_inout_flag.
	/// </summary>
	public enum SEL_io_bill_type {	// 进销货单类型
		IN      = 1,	// 进货
		OUT     = 2,	// 出货
		INORDER = 3,	// 点餐
		OUTORDER= 4,	// 外卖
	}
}
