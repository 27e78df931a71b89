using System;
using System.Data;

namespace Taldaria.Client
{
    /// <summary>
    /// Carries the row a lookup found.
    /// </summary>
    public class RefreshEventArg : EventArgs
    {
        public DataRow _row;

        public RefreshEventArg(DataRow row)
        {
            _row = row;
        }
    }
}
