namespace Taldaria.Waimai.Model {

	/// <summary>
	/// UNKNOWN is 0, so an unset gender reads as unknown.
	/// </summary>
	public enum SEL_sys_gender {	// 性别
		UNKNOWN = 0,	// 未知
		MALE    = 1,	// 男
		FEMALE  = 2,	// 女
	}
}
