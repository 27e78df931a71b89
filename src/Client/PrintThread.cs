/*
 * Runs print jobs on one worker thread so callers never wait on a printer. Print queues a job; the
 * worker takes jobs in order and sends each one to the primary channel, the second channel, or a
 * named printer. Printer settings are read from ClientConfig.DEFAULT for every job, so a settings
 * change applies to the next job. A job that fails is logged and the loop moves on. Stop queues an
 * exit marker behind any pending jobs.
 */
using System;
using System.IO;
using System.Threading;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Net.Mail;
using System.Net.Sockets;

using Microsoft.Win32;

using Taldaria;
using Taldaria.Misc;
using Taldaria.Comm;
using Taldaria.Device;
using Taldaria.Client;
using Taldaria.Model;
using Taldaria.Waimai.Model;
using Taldaria.CustControls;
using System.Drawing.Printing;

namespace Taldaria.Waimai.Client
{
    public class PrintThread
    {

      /// <summary>
      /// A job of TYPE_FORM or TYPE_KITCH leaves _printer null, and only TYPE_SEL uses it.
      /// </summary>
      public class PrintObject
      {
        public int _type;
        public string _printer;
        public string _text;

        public PrintObject(int type, string text)
        {
          _type = type;
          _text = text;
        }

        public PrintObject(string printer, string text)
        {
          _type = PrintThread.TYPE_SEL;
          _printer = printer;
          _text = text;
        }
      }

      /// <summary>
      /// Maximum time, in milliseconds, that Stop waits for the worker to finish.
      /// </summary>
      public const int WAIT_TIME = 2000;
      public const int TYPE_EXIT = 0;
      public const int TYPE_FORM = 1;
      public const int TYPE_KITCH = 2;
      public const int TYPE_SEL = 3;

      SyncQueue  _queue;
      Thread     _thread;

      static PrintThread    _singleton;

      public static PrintThread DEFAULT
      {
        get
        {
          if (_singleton != null) {
            return _singleton;
          }
          _singleton = new PrintThread();
          return _singleton;
        }
      }

      private PrintThread()
      {
        _queue = new SyncQueue();
        _thread = new Thread(doWork);
      }

      /// <summary>
      /// A .NET Thread can be started only once, so after Stop this shared instance cannot print
      /// again.
      /// </summary>
      public void    Start()
      {
        _thread.Start();
      }

      public void    Stop()
      {
        Print(TYPE_EXIT, null);
        // Returns after at most WAIT_TIME even if jobs are still printing. The thread is not
        // marked as a background thread, so it can still keep the process alive.
        _thread.Join(WAIT_TIME);
      }

      private void  doWork()
      {
        while (true) {
          PrintObject  obj = (PrintObject)_queue.Dequeue();
          if (obj._type.Equals(TYPE_EXIT)) {
            return;
          }
          try {
            switch (obj._type) {
            case TYPE_FORM:
              string  ptype = ClientConfig.DEFAULT.getPrtType();
              if (ptype.Length == 0) {
                throw new Exp("单据打印机未设置");
              }
              switch (ptype) {
              case ClientConfig.PRTTYPE_CHAR:
                StreamWriter sw = ClientConfig.DEFAULT.getTextPrt();
                try {
                  sw.Write(obj._text);
                  // The form feed ejects the page once the text is written, and finally always
                  // closes the port.
                  sw.Write("\f");
                }
                finally {
                  sw.Close();
                }
                break;
              case ClientConfig.PRTTYPE_GRAPH:
                GraphPrint gp = ClientConfig.DEFAULT.getGraphPrt();
                gp.PrintText(obj._text);
                break;
              default:
                throw new Exp("未知单据打印类型");
              }
              break;

            case TYPE_KITCH:
              string  ptype2 = ClientConfig.DEFAULT.getPrtType2();
              if (ptype2.Length == 0) {
                throw new Exp("厨房打印机未设置");
              }
              switch (ptype2) {
              case ClientConfig.PRTTYPE_CHAR:
                StreamWriter sw2 = ClientConfig.DEFAULT.getTextPrt2();
                try {
                  sw2.Write(obj._text);
                  sw2.Write("\f");
                }
                finally {
                  sw2.Close();
                }
                break;
              case ClientConfig.PRTTYPE_GRAPH:
                GraphPrint gp2 = ClientConfig.DEFAULT.getGraphPrt2();
                gp2.PrintText(obj._text);
                break;
              default:
                throw new Exp("未知厨房打印类型");
              }
              break;

            // Named printers are always printed in graphic mode, using the primary channel's font.
            case TYPE_SEL:
              GraphPrint gpx = ClientConfig.DEFAULT.getGraphPrt(obj._printer);
              gpx.PrintText(obj._text);
              break;

            default:
              throw new Exp("程序错，未知打印类型");
            }
          }
          catch (Exception e) {
            // Catching here keeps the worker alive after any single job fails.
            Exp.Log("打印出错：" + e.Message);
          }
        }
      }

      public void   Print(int type, string text)
      {
        PrintObject  obj = new PrintObject(type, text);
        _queue.Enqueue(obj);
      }

      public void   Print(string prt, string text)
      {
        PrintObject  obj = new PrintObject(prt, text);
        _queue.Enqueue(obj);
      }
    }
}
