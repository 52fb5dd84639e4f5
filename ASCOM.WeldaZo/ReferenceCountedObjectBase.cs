using System;

namespace ASCOM.WeldaZo
{
    /// <summary>
    /// Base class of the served driver classes. There is no COM local server here, so it counts
    /// nothing and has no members.
    /// </summary>
    public class ReferenceCountedObjectBase
    {
    }

    /// <summary>
    /// The name under which a driver class is served.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServedClassNameAttribute : Attribute
    {
        public ServedClassNameAttribute(string servedClassName)
        {
            DisplayName = servedClassName;
        }

        public string DisplayName { get; private set; }
    }
}
