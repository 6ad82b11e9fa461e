// Stand-in for Unity's RequireComponent attribute: it only records the required component types
// (the stand-in adds nothing by it).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }

        public Type m_Type0;
    }
}
