namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Nullable attibute.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1018", Justification = "Generated.")]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// Flags.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1051", Justification = "Generated.")]
        public readonly byte[] NullableFlags;

        /// <summary>
        /// Initializes a new instance of the <see cref="NullableAttribute"/> class.
        /// </summary>
        /// <param name="d">Flags.</param>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1051", Justification = "Generated.")]
        public NullableAttribute(byte d)
        {
            // One byte of flags applies to the whole annotated type.
            this.NullableFlags = new byte[] { d };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NullableAttribute"/> class.
        /// </summary>
        /// <param name="d">Flags.</param>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1051", Justification = "Generated.")]
        public NullableAttribute(byte[] d)
        {
            // One flag for each type component, in order. The array is stored without copying.
            this.NullableFlags = d;
        }
    }
}
