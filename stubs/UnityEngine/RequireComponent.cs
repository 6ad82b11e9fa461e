// Stand-in for Unity's RequireComponent attribute: a marker naming a component the class needs (the
// stand-in adds nothing by it).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }
}
