/*
 * Holds the client's XML-backed settings in one shared instance and turns them into live devices
 * and printers. init loads the settings file, binds the configured call-number devices, starts the
 * Wi-Fi listener when enabled, and fills in server defaults. Every later getter reads the loaded
 * values, so loadConfig must run first. The printer getters check one channel's settings
 * (getPrtType, getPrtType2) and then build a text stream or a graphic printer for the primary or
 * second channel. Dispose writes the settings back unless read-only, then closes the device
 * managers and the listener.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Drawing;
using System.Data;

using Taldaria.Device;
using Taldaria.Misc;
using Taldaria.CustControls;
using Taldaria.Comm;
using Taldaria.Client;
using Taldaria.Model;
using Taldaria.Waimai.Model;

namespace Taldaria.Waimai.Client
{
	public class ClientConfig : ConfigFile
	{
    /// <summary>
    /// loadConfig and WorkDir build their paths from literal copies of these names, so changing
    /// these constants alone does not move the settings file.
    /// </summary>
    public const string CFG_FILE = "waimai.xml";
    public const string CFG_DIR = "Brireno Files\\xhwaimai";
    public const string LOGO_DIR = "logos";

    /// <summary>
    /// initSvrAddr writes these defaults only when the matching key is blank.
    /// </summary>
    public const string DFT_SERVER_PORT = "8801";
    public const string DFT_SERVER_ADDR = "127.0.0.1";
    public const string CFG_SERVER_PORT = "server.port";
    public const string CFG_SERVER_ADDR = "server.addr";
    public const string CFG_KEEP_ALIVE = "server.keepalive";

    public const int    DFT_PING_TIMER = 120000;

    public const string CFG_MODEMDS = "callnum/modems";
    public const string CFG_MODEM = "modem";
    public const string CFG_PORT = "port";
    /// <summary>
    /// Selects the branch in initModems: TYPE_MODEM binds CallDevMng devices listed under
    /// CFG_MODEM, TYPE_PORT binds ModemMng ports listed under CFG_PORT, and any other value binds
    /// nothing.
    /// </summary>
    public const string CFG_DEV_TYPE = "callnum/modems.dev_type";
    public const string TYPE_MODEM = "modem";
    public const string TYPE_PORT = "port";

    public const string CFG_WIFI = "callnum/wifi";
    public const string CFG_WIFI_ENABLE = "callnum/wifi.enable";
    public const string CFG_WIFI_PORT = "callnum/wifi.port";
    public const string CFG_WIFI_ADDR = "callnum/wifi.addr";
    /// <summary>
    /// The string and short forms must stay equal: initWifi saves the string to the settings but
    /// gives the short to the server.
    /// </summary>
    public const string CFG_DEF_WIFI_PORT = "8811";
    public const short  CFG_DEF_WIFI_PORT_SHORT = 8811;
    public const string TB_PHONE = "phone";
    
    public const string CFG_FIXPHONES = "callnum/fixphones";
    public const string CFG_FIXPHONE = "fixphone";

    /// <summary>
    /// Keys for the primary print channel. The print2 block below mirrors them key for key, and
    /// each method ending in 2 reads only that block.
    /// </summary>
    public const string CFG_PRINT_ENABLE_IN = "print.enable_in";
    public const string CFG_PRINT_ENABLE_OUT = "print.enable_out";
    public const string CFG_PRINT_PORT = "print.port";
    public const string CFG_PRINT_TYPE = "print.type";
    public const string CFG_PRINTER_NAME = "print.name";
    public const string CFG_PRINT_FONT_NAME = "print/font.type";
    public const string CFG_PRINT_FONT_SIZE = "print/font.size";
    /// <summary>
    /// Stored as the integer value of a FontStyle flag combination.
    /// </summary>
    public const string CFG_PRINT_FONT_STYLE = "print/font.style";
    public const string CFG_PRINT_LINE_IN = "print.line_in";
    public const string CFG_PRINT_LINE_OUT = "print.line_out";
    public const string CFG_PRINT_LINE_DIST = "print.line_dist";

    public const string CFG_PRINT2_ENABLE_IN = "print2.enable_in";
    public const string CFG_PRINT2_ENABLE_OUT = "print2.enable_out";
    public const string CFG_PRINT2_PORT = "print2.port";
    public const string CFG_PRINT2_TYPE = "print2.type";
    public const string CFG_PRINTER2_NAME = "print2.name";
    public const string CFG_PRINT2_FONT_NAME = "print2/font.type";
    public const string CFG_PRINT2_FONT_SIZE = "print2/font.size";
    public const string CFG_PRINT2_FONT_STYLE = "print2/font.style";
    public const string CFG_PRINT2_LINE_IN = "print2.line_in";
    public const string CFG_PRINT2_LINE_OUT = "print2.line_out";
    public const string CFG_PRINT2_LINE_DIST = "print2.line_dist";

    public const string CFG_LINES_GRID_OUT = "ui.lines_grid_out";

    public const string CFG_SHOW_INIT_FORM = "init.show";

    /// <summary>
    /// The values accepted for print.type and print2.type. getPrtType and getPrtType2 return one of
    /// these, or an empty string when the channel is not fully set up.
    /// </summary>
    public const string PRTTYPE_CHAR = "char";
    public const string PRTTYPE_GRAPH = "graph";

    public const string HELP_FILE = "xhwaimai.chm";

    public const string CFG_CALL_LOC = "callnum/modems/callloc.name";

    public const string CFG_IODLG_MAX = "winstate/iodlg.maxmize";
    public const string CFG_OODLG_MAX = "winstate/oodlg.maxmize";
    public const string CFG_INVIN_DLG_MAX = "winstate/invindlg.maxmize";
    public const string CFG_INVOUT_DLG_MAX = "winstate/invoutdlg.maxmize";


    static ClientConfig _config = null;

    /// <summary>
    /// loadConfig sets this to the folder the settings file belongs to. WorkDir builds its
    /// user-path fallback only if it is read before loadConfig runs.
    /// </summary>
    private string _workdir = null;

    protected ClientConfig()
    {
    }

    /// <summary>
    /// loadConfig sets this from the .readonly key, and only the exact text "true" turns it on.
    /// While it is set, Dispose skips saving.
    /// </summary>
    public bool ReadOnly { get; set; }

    public const string CFG_READONLY = ".readonly";

    public string WorkDir
    {
      get
      {
        if (_workdir != null) {
          return _workdir;
        }
        _workdir = CtrlUtils.getUserPath() + "\\Brireno Files\\xhwaimai";
        return _workdir;
      }
    }

    /// <summary>
    /// Creates the single shared instance on first access. The constructor is protected, so outside
    /// code reaches the settings through here, and the instance holds nothing until init or
    /// loadConfig runs.
    /// </summary>
    public static ClientConfig DEFAULT
    {
      get
      {
        if (_config != null) {
          return _config;
        }
        _config = new ClientConfig();
        return _config;
      }
    }

    /// <summary>
    /// Order matters: the device binding and the server defaults both read values that loadConfig
    /// has just loaded.
    /// </summary>
    public void    init()
    {
      loadConfig();
      initCallDev();
      initSvrAddr();
    }

    /// <summary>
    /// Saves before closing devices, so settings changed by initWifi or initSvrAddr are kept unless
    /// ReadOnly is set.
    /// </summary>
    public void    Dispose()
    {
      if (!ReadOnly) {
        base.Save();
      }
      CallDevMng.DEFAULT.Close();
      ModemMng.DEFAULT.Close();
      FixPhoneMng.DEFAULT.Close();

      if (AppServer.DEFAULT.IsRunning) {
        AppServer.DEFAULT.stop();
      }
    }

    /// <summary>
    /// Binds the ports named under callnum/modems/port. It returns false when no names are listed,
    /// or when any name has no matching ModemPort. For example, with COM1 and COM3 listed and COM3
    /// unknown, the lookup stops, nothing is bound, and false is returned.
    /// </summary>
    private bool  initPorts()
    {
      ModemMng  modemMng = ModemMng.DEFAULT;
      XmlConfigs  configsPorts = getXmlConfigs(CFG_MODEMDS, CFG_PORT);
      if (configsPorts == null) {
        configsPorts = newConfigs(CFG_MODEMDS, CFG_PORT);
      }
      List<string>  l_strPorts = new List<string>();
      foreach (XmlConfig cfgPort in configsPorts) {
        string  name = cfgPort.getConfig(".name");
        l_strPorts.Add(name);
      }
      if (l_strPorts.Count == 0) {
        return false;
      }
      List<ModemPort>  lst_Ports = new List<ModemPort>();
      bool  success = true;
      foreach (string  strName in l_strPorts) {
        ModemPort  port = modemMng.getPort(strName);
        if (port == null) {
          success = false;
          break;
        }
        lst_Ports.Add(port);
      }
      bool  ok = true;
      // If setting Bound throws partway, ports bound earlier in this loop stay bound, and only the
      // false return reports the failure.
      if (success && lst_Ports.Count > 0) {
        try {
          foreach (ModemPort port in lst_Ports) {
            port.Bound = true;
          }
        }
        catch {
          ok = false;
        }
      }
      if (success) {
        if (ok) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns false when dev_type is neither TYPE_MODEM nor TYPE_PORT.
    /// </summary>
    private bool  initModems()
    {
      string  dev_type = getConfig(CFG_DEV_TYPE);
      bool  ok = false;
      if (dev_type.Equals(TYPE_MODEM)) {
        ok = initTapi();
      }
      if (dev_type.Equals(TYPE_PORT)) {
        ok = initPorts();
      }
      return ok;
    }

    /// <summary>
    /// Follows the same all-or-nothing lookup as initPorts, but for CallDevMng devices. A non-empty
    /// calling location is applied before any device is bound.
    /// </summary>
    private bool  initTapi()
    {
      CallDevMng  callDevMng = CallDevMng.DEFAULT;

      string  callloc = getConfig(CFG_CALL_LOC);
      if (callloc.Length > 0) {
        callDevMng.CurrCallingLoc = callloc;
      }
      XmlConfigs  configsModem = getXmlConfigs(CFG_MODEMDS, CFG_MODEM);
      if (configsModem == null) {
        configsModem = newConfigs(CFG_MODEMDS, CFG_MODEM);
      }
      List<string>  l_strModems = new List<string>();
      foreach (XmlConfig cfgModem in configsModem) {
        string  name = cfgModem.getConfig(".name");
        l_strModems.Add(name);
      }
      if (l_strModems.Count == 0) {
        return false;
      }
      List<CallDev>  lst_Modems = new List<CallDev>();
      bool  success = true;
      foreach (string  strName in l_strModems) {
        CallDev  modem = callDevMng.getDevice(strName);
        if (modem == null) {
          success = false;
          break;
        }
        lst_Modems.Add(modem);
      }
      bool  ok = true;
      if (success && lst_Modems.Count > 0) {
        try {
          foreach (CallDev modem in lst_Modems) {
            modem.Bound = true;
          }
        }
        catch {
          ok = false;
        }
      }
      if (success) {
        if (ok) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Starts the listener only when the enable key is exactly "true". A blank address leaves the
    /// server's own address unchanged.
    /// </summary>
    public void    initWifi()
    {
      string  enabled = getConfig(CFG_WIFI_ENABLE);
      if (!enabled.Equals("true")) {
        return;
      }
      string  strAddr = getConfig(CFG_WIFI_ADDR);
      string  strPort = getConfig(CFG_WIFI_PORT);

      AppServer  server = AppServer.DEFAULT;
      if (strAddr.Length > 0) {
        server.Address = strAddr;
      }
      if (strPort.Length > 0) {
        // ushort.Parse throws on non-numeric text or on values above 65535, and the server is then
        // never started.
        server.Port = ushort.Parse(strPort);
      }
      else {
        // A blank port is replaced by 8811, both in the settings, which Dispose saves, and on the
        // server.
        setConfig(CFG_WIFI_PORT, CFG_DEF_WIFI_PORT);
        server.Port = CFG_DEF_WIFI_PORT_SHORT;
      }

      server.start();
    }

    /// <summary>
    /// Applies the same lookup-then-bind pattern as initPorts to the FixPhoneMng ports listed under
    /// callnum/fixphones.
    /// </summary>
    public bool    initFixPhone()
    {
      FixPhoneMng fixPhoneMng = FixPhoneMng.DEFAULT;
      XmlConfigs configs = getXmlConfigs(CFG_FIXPHONES, CFG_FIXPHONE);
      if (configs == null) {
        configs = newConfigs(CFG_FIXPHONES, CFG_PORT);
      }
      List<string> names = new List<string>();
      foreach (XmlConfig cfgPort in configs) {
        string name = cfgPort.getConfig(".name");
        names.Add(name);
      }
      if (names.Count == 0) {
        return false;
      }
      List<FixPhonePort> ports = new List<FixPhonePort>();
      bool success = true;
      foreach (string strName in names) {
        FixPhonePort port = fixPhoneMng.getPort(strName);
        if (port == null) {
          success = false;
          break;
        }
        ports.Add(port);
      }
      bool ok = true;
      if (success && ports.Count > 0) {
        try {
          foreach (FixPhonePort port in ports) {
            port.Bound = true;
          }
        }
        catch {
          ok = false;
        }
      }
      if (success) {
        if (ok) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Each step runs whatever the one before returned, and all three return values are discarded.
    /// </summary>
    public void    initCallDev()
    {
      initModems();
      initWifi();
      initFixPhone();
    }

    /// <summary>
    /// Only fills blank keys with defaults and does not touch the server itself. Values already
    /// present are kept even if they are malformed.
    /// </summary>
    public void    initSvrAddr()
    {
      string  addr = getConfig(CFG_SERVER_ADDR);
      if (addr.Length == 0) {
        setConfig(CFG_SERVER_ADDR, DFT_SERVER_ADDR);
      }
      string  port = getConfig(CFG_SERVER_PORT);
      if (port.Length == 0) {
        setConfig(CFG_SERVER_PORT, DFT_SERVER_PORT);
      }
      string  keep = getConfig(CFG_KEEP_ALIVE);
      if (keep.Length == 0) {
        setConfig(CFG_KEEP_ALIVE, "false");
      }
    }

    public void    getConfigDir()
    {
    }

    /// <summary>
    /// A settings file beside the executable takes priority, and its folder becomes the work
    /// directory. Otherwise the file is looked for under the personal folder, which is created if
    /// absent.
    /// </summary>
    public void    loadConfig()
    {
      string  execpath = CtrlUtils.getExecPath();
      string  file1 = execpath + "\\waimai.xml";
      if (File.Exists(file1)) {
        FileName = file1;
        // Unlike the fallback path, a load error here reaches the caller.
        Load();
        _workdir = execpath;
      }
      else {
        string  personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        string  dir2 = personal + "\\Brireno Files\\xhwaimai";
        IOUtils.AssertDir(dir2);
        FileName = dir2 + "\\waimai.xml";
        // When no file exists yet, nothing is loaded and the settings start empty, with the file
        // name already set for the next save.
        if (File.Exists(FileName)) {
          try {
            Load();
          }
          catch (Exception e) {
            MessageBox.Show(String.Format("装入客户端配置文件出错：{0}\n\n客户端将需要重新配置。", e.Message),
              "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // After reporting the load error, calls initConfig and carries on, with the work
            // directory still set to dir2.
            initConfig();
          }
        }
        _workdir = dir2;
      }

      string  ro = getConfig(CFG_READONLY);
      ReadOnly = ro.Equals("true");
    }

    /// <summary>
    /// Returns the print type only when that type's required keys are non-empty. char needs a port;
    /// graph needs a printer name, font name and font size. For example, "graph" with a blank font
    /// size returns an empty string, which PrintThread reports as an unconfigured printer.
    /// </summary>
    public string getPrtType()
    {
      string  type = getConfig(CFG_PRINT_TYPE);
      switch (type) {
      case PRTTYPE_CHAR:
        string  strPort = getConfig(CFG_PRINT_PORT);
        if (strPort.Length == 0) {
          return string.Empty;
        }
        break;
      case PRTTYPE_GRAPH:
        string  strPrinter = getConfig(CFG_PRINTER_NAME);
        if (strPrinter.Length == 0) {
          return string.Empty;
        }
        string  fontname = getConfig(CFG_PRINT_FONT_NAME);
        if (fontname.Length == 0) {
          return string.Empty;
        }
        string  fontsize = getConfig(CFG_PRINT_FONT_SIZE);
        if (fontsize.Length == 0) {
          return string.Empty;
        }
        break;
      default:
        return string.Empty;
      }
      return type;
    }

    /// <summary>
    /// Same checks as getPrtType, applied to the print2 keys.
    /// </summary>
    public string getPrtType2()
    {
      string type = getConfig(CFG_PRINT2_TYPE);
      switch (type) {
      case PRTTYPE_CHAR:
        string strPort = getConfig(CFG_PRINT2_PORT);
        if (strPort.Length == 0) {
          return string.Empty;
        }
        break;
      case PRTTYPE_GRAPH:
        string strPrinter = getConfig(CFG_PRINTER2_NAME);
        if (strPrinter.Length == 0) {
          return string.Empty;
        }
        string fontname = getConfig(CFG_PRINT2_FONT_NAME);
        if (fontname.Length == 0) {
          return string.Empty;
        }
        string fontsize = getConfig(CFG_PRINT2_FONT_SIZE);
        if (fontsize.Length == 0) {
          return string.Empty;
        }
        break;
      default:
        return string.Empty;
      }
      return type;
    }

    /// <summary>
    /// The caller owns the returned writer, and closing it also closes the PortStream underneath. A
    /// blank port throws Exp instead of opening anything.
    /// </summary>
    public StreamWriter getTextPrt()
    {
      string  strPort = getConfig(CFG_PRINT_PORT);
      if (strPort.Length == 0) {
        throw new Exp("打印端口未设置");
      }
      PortStream  stream = new PortStream(strPort);
      // Encoding.Default is the system's ANSI code page, so the text bytes sent to the port depend
      // on the machine's locale.
      StreamWriter  wtr = new StreamWriter(stream, Encoding.Default);
      return wtr;
    }

    /// <summary>
    /// Expects getPrtType to have confirmed that the name, font name and font size are present. The
    /// size is parsed with float.Parse under the current culture, so blank or non-numeric text
    /// throws.
    /// </summary>
    public GraphPrint getGraphPrt()
    {
      string  printer = getConfig(CFG_PRINTER_NAME);
      string  fname = getConfig(CFG_PRINT_FONT_NAME);
      string  sfsize = getConfig(CFG_PRINT_FONT_SIZE);
      string  sfstyle = getConfig(CFG_PRINT_FONT_STYLE);
      string  sdist = getConfig(CFG_PRINT_LINE_DIST);
      float  distance = MyConvert.toSingle(sdist);
      FontStyle  style = FontStyle.Regular;
      if (sfstyle.Length > 0) {
        // The stored integer is cast straight to flags, so "3" gives Bold | Italic (1 + 2).
        style = (FontStyle)MyConvert.toInt32(sfstyle);
      }
      GraphPrint  gp = new GraphPrint();
      Font  font = new Font(fname, float.Parse(sfsize), style);
      gp.Init(printer, font, distance);
      return gp;
    }

    public StreamWriter getTextPrt2()
    {
      string  strPort = getConfig(CFG_PRINT2_PORT);
      if (strPort.Length == 0) {
        throw new Exp("打印端口未设置");
      }
      PortStream  stream = new PortStream(strPort);
      StreamWriter  wtr = new StreamWriter(stream, Encoding.Default);
      return wtr;
    }

    /// <summary>
    /// Same construction as getGraphPrt, reading only the print2 keys.
    /// </summary>
    public GraphPrint getGraphPrt2()
    {
      string  printer = getConfig(CFG_PRINTER2_NAME);
      string  fname = getConfig(CFG_PRINT2_FONT_NAME);
      string  sfsize = getConfig(CFG_PRINT2_FONT_SIZE);
      string  sfstyle = getConfig(CFG_PRINT2_FONT_STYLE);
      string  sdist = getConfig(CFG_PRINT2_LINE_DIST);
      float  distance = MyConvert.toSingle(sdist);
      FontStyle  style = FontStyle.Regular;
      if (sfstyle.Length > 0) {
        style = (FontStyle)MyConvert.toInt32(sfstyle);
      }
      GraphPrint  gp = new GraphPrint();
      Font  font = new Font(fname, float.Parse(sfsize), style);
      gp.Init(printer, font, distance);
      return gp;
    }

    /// <summary>
    /// Prints to the printer the caller names, but takes font and line spacing from the primary
    /// channel. Nothing checks those keys first, so a blank font size throws in float.Parse.
    /// </summary>
    public GraphPrint getGraphPrt(string prt)
    {
      string  fname = getConfig(CFG_PRINT_FONT_NAME);
      string  sfsize = getConfig(CFG_PRINT_FONT_SIZE);
      string  sfstyle = getConfig(CFG_PRINT_FONT_STYLE);
      string  sdist = getConfig(CFG_PRINT_LINE_DIST);
      float  distance = MyConvert.toSingle(sdist);
      FontStyle  style = FontStyle.Regular;
      if (sfstyle.Length > 0) {
        style = (FontStyle)MyConvert.toInt32(sfstyle);
      }
      GraphPrint  gp = new GraphPrint();
      Font  font = new Font(fname, float.Parse(sfsize), style);
      gp.Init(prt, font, distance);
      return gp;
    }

    /// <summary>
    /// Maps a format name to its two sample tables, its format file, its default-format file and a
    /// window title, then opens the format editor. Any other name throws Exp.
    /// </summary>
    public void PrtSetup(string name)
    {
      DataTable dt1, dt2;
      string fileFmt, fileDef, text;
      switch (name) {
      case "in_order":
        dt1 = ModelCashe.DEFAULT.newTable("in_order");
        dt2 = ModelCashe.DEFAULT.newTable("ino_item");
        fileFmt = "in_order.fmt";
        fileDef = "in_order.fmt.def";
        text = "店内订单打印格式";
        break;
      case "out_order":
        dt1 = ModelCashe.DEFAULT.newTable("out_order_prt");
        dt2 = ModelCashe.DEFAULT.newTable("outo_item");
        fileFmt = "out_order.fmt";
        fileDef = "out_order.fmt.def";
        text = "外卖订单打印格式";
        break;
      // The second-channel variants reuse the same sample tables but edit their own format files.
      case "in_order2":
        dt1 = ModelCashe.DEFAULT.newTable("in_order");
        dt2 = ModelCashe.DEFAULT.newTable("ino_item");
        fileFmt = "in_order2.fmt";
        fileDef = "in_order2.fmt.def";
        text = "店内订单打印格式（厨房）";
        break;
      case "out_order2":
        dt1 = ModelCashe.DEFAULT.newTable("out_order_prt");
        dt2 = ModelCashe.DEFAULT.newTable("outo_item");
        fileFmt = "out_order2.fmt";
        fileDef = "out_order2.fmt.def";
        text = "外卖订单打印格式（厨房）";
        break;
      default:
        throw new Exp("打印格式：未知类型，请检查程序");
      }

      DataTable tbFormat = TextPrint.getTableFmt(fileFmt);
      DataTable tbDef = TextPrint.getTableFmt(fileDef);

      FormPrtFormat form1 = new FormPrtFormat();
      form1.Init(tbFormat, tbDef, dt1, dt2);
      form1.Text = text;
      form1.StartPosition = FormStartPosition.CenterScreen;
      form1.ShowDialog();
      // The edited format is saved only when the dialog reports "ok"; otherwise the changes are
      // dropped. The form is disposed either way.
      if (form1.ReturnCode.Equals("ok")) {
        TextPrint.saveFormat(form1.TbFormat);
      }
      form1.Dispose();
    }
  }
}
