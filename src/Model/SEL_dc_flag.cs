namespace Taldaria.Waimai.Model {

	/// <summary>
	/// There is no zero member, so a default value is neither DEBIT nor CREDIT.
	/// </summary>
	public enum SEL_dc_flag {	// 借贷标志
		DEBIT  = 1,	// 借
		CREDIT = 2,	// 贷
	}
}
