/*
 * Port manager creating ModemPort caller-ID readers that report through its PhoneIn.
 */
namespace Taldaria.Device
{
    public class ModemMng : PortMng<ModemPort>
    {
        public static readonly ModemMng DEFAULT = new ModemMng();

        protected override ModemPort newPort(string name)
        {
            return new ModemPort(name, raise);
        }
    }
}
