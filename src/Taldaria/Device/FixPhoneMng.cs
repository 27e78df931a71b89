/*
 * Port manager creating FixPhonePort caller-ID readers that report through this manager's PhoneIn.
 */
namespace Taldaria.Device
{
    public class FixPhoneMng : PortMng<FixPhonePort>
    {
        public static readonly FixPhoneMng DEFAULT = new FixPhoneMng();

        protected override FixPhonePort newPort(string name)
        {
            return new FixPhonePort(name, raise);
        }
    }
}
