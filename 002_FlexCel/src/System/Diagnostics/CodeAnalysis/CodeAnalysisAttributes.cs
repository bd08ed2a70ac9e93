/*
 * Declares attribute types in the System code-analysis and versioning namespaces. Each constructor
 * discards its arguments, so applying one of these attributes records only that it is present,
 * plus the settable Justification on the suppression attribute.
 */
using System;

namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// AllowMultiple lets one target carry several suppressions, one per category and check id.
    /// Inherited = false keeps them off derived types and overrides.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public sealed class UnconditionalSuppressMessageAttribute : Attribute
    {
        public UnconditionalSuppressMessageAttribute(string category, string checkId)
        {
        }

        /// <summary>
        /// This is the only value the suppression attribute keeps, because the category and check
        /// id are not stored.
        /// </summary>
        public string Justification { get; set; }
    }

    /// <summary>
    /// With no AttributeUsage, this attribute and the ones below take the defaults: any target, at
    /// most once per target, and inherited.
    /// </summary>
    public sealed class DynamicallyAccessedMembersAttribute : Attribute
    {
        public DynamicallyAccessedMembersAttribute(DynamicallyAccessedMemberTypes memberTypes)
        {
        }
    }

    public sealed class RequiresUnreferencedCodeAttribute : Attribute
    {
        public RequiresUnreferencedCodeAttribute(string message)
        {
        }
    }

    public sealed class RequiresDynamicCodeAttribute : Attribute
    {
        public RequiresDynamicCodeAttribute(string message)
        {
        }
    }
}

namespace System.Runtime.Versioning
{
    public class SupportedOSPlatformAttribute : Attribute
    {
        public SupportedOSPlatformAttribute(string platform)
        {
        }
    }
}
