namespace Microsoft.CodeAnalysis
{
    using System;

    /// <summary>
    /// A class.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1018", Justification = "Generated.")]
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
