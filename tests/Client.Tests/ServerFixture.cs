/*
 * Builds one in-process server per test collection and leaves ClientCtx.DEFAULT holding a
 * logged-in connection with the client's startup setup applied. The constructor starts the server,
 * logs in, runs Program.Init, then saves two menu items; Dispose stops the server and removes its
 * data folder. Priv reads private fields of forms and dialogs by name.
 */
extern alias server;
using System;
using System.Data;
using System.IO;
using System.Reflection;
using Taldaria.Client;
using Taldaria.Comm;
using Taldaria.Waimai.Client;
using Xunit;

namespace Client.Tests
{
    /// <summary>
    /// The server replacement in-process on a free loopback port with a fresh data folder;
    /// ClientCtx.DEFAULT is logged in as admin and filled the way Program.Init fills it.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public server::WaimaiServer.Server Server;
        public string DataDir;
        public int Port;

        public ServerFixture()
        {
            DataDir = Path.Combine(Path.GetTempPath(), "waimai-test-" + Guid.NewGuid().ToString("N"));
            Server = new server::WaimaiServer.Server(DataDir);
            // Port 0 lets the server choose; the port it actually bound is kept for Login.
            Port = Server.Start(0);
            ClientCtx.DEFAULT.CliComm = Login("admin", "admin");
            // Init is non-public and static, so it is reached by reflection; it runs after
            // DEFAULT.CliComm is set.
            typeof(FormMain).Assembly.GetType("Taldaria.Waimai.Client.Program").GetMethod("Init", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

            // Two dishes for the order and print tests.
            DataTable menu = ModelCashe.DEFAULT.newTable("menu_item");
            // Values are positional in the model's column order; Fish at 12.5 and Soup at 4 are
            // the prices the order and statistics sums build on.
            menu.Rows.Add("f1", "Fish", "", "", 12.5m);
            menu.Rows.Add("s1", "Soup", "", "", 4m);
            TrPackage pk = new TrPackage("menu_item", "save");
            pk.TranDataSet.Tables.Add(menu);
            ClientCtx.DEFAULT.CliComm.callTran(pk);
        }

        public CliComm Login(string user, string password)
        {
            CliComm comm = new CliComm();
            comm.Connect("127.0.0.1", Port);
            TrPackage pk = new TrPackage("system", "login");
            pk.addObject("user_code", user);
            pk.addObject("password", password);
            comm.callTran(pk);
            return comm;
        }

        public void Dispose()
        {
            Server.Stop();
            Directory.Delete(DataDir, true);
        }
    }

    /// <summary>
    /// Classes marked with the "server" collection share this one fixture instance, and xUnit does
    /// not run them in parallel with each other, so they see each other's data.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }

    public static class Priv
    {
        public static T Get<T>(object o, string name)
        {
            // Only private instance fields declared on the object's own runtime type are found; a
            // wrong name makes GetField return null and the call throw.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }
    }
}
