using System;

namespace Taldaria.Misc
{
    /// <summary>
    /// A description of a class or member.
    /// </summary>
    public class DescAttribute : Attribute
    {
        public DescAttribute(string desc)
        {
            Desc = desc;
        }

        public string Desc { get; private set; }
    }
}
