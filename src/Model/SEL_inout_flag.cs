namespace Taldaria.Waimai.Model {

	/// <summary>
	/// There is no zero member, so a default value is neither IN nor OUT.
	/// </summary>
	public enum SEL_inout_flag {	// 进货标志
		IN  = 1,	// 进货
		OUT = 2,	// 出货
	}
}
