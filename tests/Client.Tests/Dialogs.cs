/*
 * Lets a test act inside a modal window it is about to open. A WinForms Timer ticks on the UI
 * thread's message loop, which keeps running inside ShowDialog, so the tick can find the open
 * modal form and act on it. Call reaches private instance methods by reflection.
 */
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
        /// <summary>
        /// Arm this before the code that shows the dialog. The timer stops before action runs, so
        /// it acts only once, and T = Form matches any modal window.
        /// </summary>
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

        /// <summary>
        /// Answers the next message box.
        /// </summary>
        public static Timer Answer(DialogResult result)
        {
            Timer t = new Timer();
            t.Interval = 200;
            t.Tick += (s, e) =>
            {
                Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Modal && x.GetType().Name.Contains("MessageBox"));
                if (f != null)
                {
                    t.Stop();
                    f.DialogResult = result;
                }
            };
            t.Start();
            // The timer is returned so a caller can stop it when no message box appeared.
            return t;
        }

        public static object Call(object o, string method, params object[] args)
        {
            return o.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }
    }
}
