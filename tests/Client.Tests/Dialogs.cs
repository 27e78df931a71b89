using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Client.Tests
{
    /// <summary>
    /// Acts in the next modal window of type T from its own message loop, as a user would.
    /// </summary>
    public static class Dialogs
    {
        public static void OnNext<T>(Action<T> action) where T : Form
        {
            Timer t = new Timer();
            t.Interval = 200;
            t.Tick += (s, e) =>
            {
                T f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Modal);
                if (f != null)
                {
                    t.Stop();
                    action(f);
                }
            };
            t.Start();
        }

        public static void Answer(DialogResult result)
        {
            OnNext<Form>(f => f.DialogResult = result);
        }

        public static object Call(object o, string method, params object[] args)
        {
            return o.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }
    }
}
