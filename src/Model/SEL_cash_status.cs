/*
 * Marks a cash record as normal (0) or voided (1).
 */
namespace Taldaria.Waimai.Model {

	public enum SEL_cash_status {
		NORMAL  = 0,		// 正常
		INVALID = 1,		// 已作废
	}
}
