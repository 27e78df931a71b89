using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Taldaria.Comm
{
    /// <summary>
    /// One request or reply between client and server: transaction and function code, the data
    /// tables, named objects and a notice for the user. The server links this same file.
    /// </summary>
    [Serializable]
    public class TrPackage
    {
        private string _tranCode;
        private string _funCode;
        private DataSet _tranDataSet = new DataSet("tran");
        private Hashtable _objects = new Hashtable();

        public TrPackage(string tranCode, string funCode)
        {
            _tranCode = tranCode;
            _funCode = funCode;
        }

        public string TranCode { get { return _tranCode; } }

        public string FunCode { get { return _funCode; } }

        public DataSet TranDataSet { get { return _tranDataSet; } }

        public string ErrorMsg { get; set; }

        public void addObject(string name, object value)
        {
            _objects[name] = value;
        }

        public object getObject(string name)
        {
            return _objects[name];
        }

        /// <summary>
        /// Writes one package as a single BinaryFormatter graph.
        /// </summary>
        public static void Write(Stream stream, TrPackage pk)
        {
            new BinaryFormatter().Serialize(stream, pk);
            stream.Flush();
        }

        /// <summary>
        /// Reads one package; the binder lets client and server, two assemblies, share the type.
        /// </summary>
        public static TrPackage Read(Stream stream)
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new PackageBinder();
            return (TrPackage)bf.Deserialize(stream);
        }

        private class PackageBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(TrPackage).FullName)
                {
                    return typeof(TrPackage);
                }
                return Type.GetType(typeName + ", " + assemblyName);
            }
        }
    }
}
