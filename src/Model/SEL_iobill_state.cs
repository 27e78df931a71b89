/*
 * States of a purchase or sales bill: open (1), closed (2).
 */
namespace Taldaria.Waimai.Model {

	public enum SEL_iobill_state {	// 进销货单状态
		INIT  = 1,
		CLOSE = 2,
	}
}
