/*
 * Declares two enums whose members have explicit integer values starting at 1.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Taldaria.Waimai.Model
{
    #region Enums
    public enum SEL_mem_status
    {
        /// <summary>
        /// The default value zero matches no member.
        /// </summary>
        NORM = 1,
        LOST = 2,
        LOCK = 3
    }

    public enum SEL_mem_credtype
    {
        IDCARD = 1,//证件号码
        OTHER = 2
    }
    #endregion
}
