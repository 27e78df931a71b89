using System.Collections.Generic;
using System.Data;
using Taldaria.Comm;

namespace Taldaria.Client
{
    /// <summary>
    /// Empty tables of the server's schema, asked for once each (system/get_model).
    /// </summary>
    public class ModelCashe
    {
        public static readonly ModelCashe DEFAULT = new ModelCashe();

        private readonly Dictionary<string, DataTable> _models = new Dictionary<string, DataTable>();

        public DataTable newTable(string name)
        {
            DataTable model;
            if (!_models.TryGetValue(name, out model))
            {
                TrPackage pk = new TrPackage("system", "get_model");
                pk.addObject("table", name);
                model = ClientCtx.DEFAULT.CliComm.callTran(pk).TranDataSet.Tables[0];
                _models[name] = model;
            }
            return model.Clone();
        }
    }
}
