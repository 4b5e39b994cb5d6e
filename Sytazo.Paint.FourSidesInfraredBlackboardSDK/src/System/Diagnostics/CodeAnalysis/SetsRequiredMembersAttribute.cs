/*
 * Supplies the compiler attribute marking constructors that set all required members, for
 * libraries lacking it.
 */
namespace System.Diagnostics.CodeAnalysis
{
    [global::System.AttributeUsageAttribute(global::System.AttributeTargets.Constructor, AllowMultiple=false, Inherited=false)]
    internal sealed class SetsRequiredMembersAttribute : global::System.Attribute
    {
        public SetsRequiredMembersAttribute() { }
    }
}
