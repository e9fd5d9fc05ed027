// Stand-in for the host's constructor parameter marker (Sage.PL.Common.Wpf): the host hands that
// parameter in by name when it opens the view.
using System;

namespace Sage.PL.Common.Wpf
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public class ParameterAttribute : Attribute
    {
        public ParameterAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }
}
