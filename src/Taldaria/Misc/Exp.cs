using System;

namespace Taldaria.Misc
{
    /// <summary>
    /// The framework's own exception; its text is meant to be shown to the user.
    /// </summary>
    public class Exp : Exception
    {
        public static TinyLog LOG;

        public Exp(string msg)
            : base(msg)
        {
        }

        public static void Log(string msg)
        {
            if (LOG != null)
            {
                LOG.Write(msg);
            }
        }

        public static void assertTrue(bool cond, string msg)
        {
            if (!cond)
            {
                throw new Exp(msg);
            }
        }

        public static void assertNotNull(object obj, string msg)
        {
            assertTrue(obj != null, msg);
        }
    }
}
