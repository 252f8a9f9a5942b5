using System;

namespace SimpleJson2
{
    /// <summary>
    /// Represents the json serialization strategy.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("simple-json", "1.0.0")]
    public interface IJsonSerializerStrategy
    {
        /// <summary>
        /// Try to serialize the specified object to the output.
        /// </summary>
        /// <param name="input">The object to serialize.</param>
        /// <param name="output">The serialized object.</param>
        /// <returns>Returns true if the object is serialized, else false.</returns>
        bool TrySerializeNonPrimitiveObject(object input, out object output);

        /// <summary>
        /// Deserializes the specific value based on the specific type.
        /// </summary>
        /// <param name="value">The value to deserialize.</param>
        /// <param name="type">The type to deserialize the value to.</param>
        /// <returns>Returns the corresponding .NET object.</returns>
        object DeserializeObject(object value, Type type);
    }
}
