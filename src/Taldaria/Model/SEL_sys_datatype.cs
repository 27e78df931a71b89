namespace Taldaria.Model {

	/// <summary>
	/// Explicit values pin each code, so reordering members leaves the numbers unchanged.
	/// </summary>
	public enum SEL_sys_datatype {		// 数据类型
		UNKNOWN = 0,				// 未知
		STRING  = 1,				// 字符串
		NUMBER  = 2,				// 数字
		BOOLEAN = 3,				// 布尔
		DATETIME= 4,				// 日期
		BIN     = 5,				// 二进制
	}


	/// <summary>
	/// Starts at 1, so the default value 0 names no member.
	/// </summary>
	public enum SEL_sys_key_type {		// 主键类型
		INT     = 1,				// 整数
		LONG    = 2,				// 长整数
		NUMBER  = 3,				// 数字
		DATESEQ = 4,				// 日期序号
		MONTHSEQ= 5,				// 月份序号
	}


	public enum SEL_sys_opt_type {		// 操作类型
		BOTH = 0,				// 两者
		SVR  = 1,				// 服务端
		CLI  = 2,				// 客户端
	}


	public enum SEL_sys_yesno {		// 是否
		NO  = 0,				// 否
		YES = 1,				// 是
	}
}
