using System;

namespace FluffyUnderware.DevTools
{
    /// <summary>
    /// Attribute that carries an inspector group path
    /// </summary>
    public interface IDTGroupParsingAttribute
    {
        /// <summary>
        /// The path is read-only here, so each implementer fixes it.
        /// </summary>
        string Path { get; }
    }
}
