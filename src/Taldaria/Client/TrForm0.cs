using System.Data;

namespace Taldaria.Client
{
    /// <summary>
    /// A screen with content tables and their format, as the transaction's init gives them.
    /// </summary>
    public class TrForm0 : TrFormBase
    {
        protected DataSet _dsCnt;
        protected DataSet _dsFmt;

        public DataSet DsCnt { get { return _dsCnt; } }

        public DataSet DsFmt { get { return _dsFmt; } }

        public virtual void Init(DataSet cnt, DataSet fmt)
        {
            _dsCnt = cnt;
            _dsFmt = fmt;
        }
    }
}
