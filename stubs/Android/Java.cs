// Stand-in for the Java.* bindings of Mono.Android: the base of objects handed to Java and the
// attribute that exports a method to page script.
using System;

namespace Java.Lang
{
    public class Object
    {
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
    }
}
