/*
 * Checks client pieces that need no server: a ConfigFile saved to a fresh temp folder and read
 * back, PropTb lookups built from a code/value table, and a TrPackage written to and read from a
 * memory stream. The second class joins the shared "server" collection instead and checks that a
 * failing server call reaches the caller as Exp.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Taldaria.Client;
using Taldaria.Comm;
using Taldaria.Misc;
using Taldaria.Waimai.Client;
using Xunit;

namespace Client.Tests
{
    public class RuleTests
    {
        [Fact]
        public void XmlConfigPathsAttributesAndMissingSections()
        {
            // The folder under the temp path is new, so nothing exists before the asserts; it is
            // deleted with its contents at the end.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "waimai.xml");
            ConfigFile cfg = new ConfigFile();
            cfg.FileName = file;
            // Unset paths read back as an empty string, while an absent list section gives null
            // rather than an empty collection.
            Assert.Equal("", cfg.getConfig("print/font.size"));
            Assert.Null(cfg.getXmlConfigs(ClientConfig.CFG_MODEMDS, "port"));
            cfg.setConfig("callnum/modems.dev_type", "port");
            cfg.newConfigs(ClientConfig.CFG_MODEMDS, "port").NewChild().setConfig(".name", "/dev/ttyUSB0");
            cfg.Save();

            ConfigFile back = new ConfigFile();
            back.FileName = file;
            back.Load();
            Assert.Equal("port", back.getConfig("callnum/modems.dev_type"));
            XmlConfigs ports = back.getXmlConfigs(ClientConfig.CFG_MODEMDS, "port");
            Assert.Equal(new[] { "/dev/ttyUSB0" }, ports.Select(p => p.getConfig(".name")).ToArray());
            // Once the section exists, clearing it leaves an empty collection, not null, so
            // Assert.Empty can pass.
            ports.RemoveAll();
            Assert.Empty(back.getXmlConfigs(ClientConfig.CFG_MODEMDS, "port"));
            Directory.Delete(Path.GetDirectoryName(file), true);
        }

        [Fact]
        public void PropTbGivesEmptyForAMissingKey()
        {
            DataTable tb = new DataTable();
            tb.Columns.Add("opt_code");
            tb.Columns.Add("opt_value");
            // Rows pair opt_code with opt_value; only one key is set, so opt_logo1 checks the
            // missing-key case.
            tb.Rows.Add("opt_deliver", "true");
            PropTb p = new PropTb();
            p.readFromTb(tb);
            Assert.Equal("true", p["opt_deliver"]);
            Assert.Equal("", p["opt_logo1"]);
        }

        [Fact]
        public void TrPackageRoundTrip()
        {
            TrPackage pk = new TrPackage("out_order", "query");
            DataTable tb = pk.TranDataSet.Tables.Add("called");
            tb.Columns.Add("phone");
            tb.Rows.Add("13800001111");
            DateTime when = new DateTime(2026, 12, 1, 8, 30, 0);
            pk.addObject("date", when);
            pk.addObject("data", new byte[] { 1, 2, 3 });
            MemoryStream ms = new MemoryStream();
            TrPackage.Write(ms, pk);
            // Rewound so Read sees the written bytes from the start.
            ms.Position = 0;
            TrPackage back = TrPackage.Read(ms);
            Assert.Equal("out_order", back.TranCode);
            Assert.Equal("query", back.FunCode);
            Assert.Equal("13800001111", back.TranDataSet.Tables["called"].Rows[0]["phone"]);
            Assert.Equal(when, back.getObject("date"));
            Assert.Equal(new byte[] { 1, 2, 3 }, back.getObject("data"));
        }
    }

    [Collection("server")]
    public class ServerErrorTests
    {
        public ServerErrorTests(ServerFixture fx)
        {
        }

        [Fact]
        public void ServerExceptionIsThrownAsExp()
        {
            TrPackage pk = new TrPackage("system", "get_model");
            pk.addObject("table", "no_such_table");
            // The server rejects the unknown table and the error comes back as Exp carrying its
            // text.
            Exp e = Assert.Throws<Exp>(() => ClientCtx.DEFAULT.CliComm.callTran(pk));
            Assert.Contains("no_such_table", e.Message);
        }
    }
}
