using System;

namespace ZalleTo
{
    /// <summary>
    /// This attribute prevents linkers from discarding unused types and code elements.
    /// </summary>
    [AttributeUsage (AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    public sealed class PreserveAttribute : Attribute
    {
        /// <summary>
        /// When true, every member of the marked type is kept, not just the type itself.
        /// </summary>
        public bool AllMembers;
        /// <summary>
        /// When true, the member is kept only if its containing type is kept.
        /// </summary>
        public bool Conditional;
    }
}
