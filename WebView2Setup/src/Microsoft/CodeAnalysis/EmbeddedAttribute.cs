/*
 * Declares one empty, sealed attribute type visible only within this assembly.
 */
namespace Microsoft.CodeAnalysis
{
    using System;

    /// <summary>
    /// With no AttributeUsage, it may target any element, once each.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute { }
}
