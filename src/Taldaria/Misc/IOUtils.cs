/*
 * Creates a directory, with any missing parents, unless it already exists.
 */
using System.IO;

namespace Taldaria.Misc
{
    public class IOUtils
    {
        public static void AssertDir(string dir)
        {
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }
    }
}
