namespace Google.Protobuf
{
    /// <summary>
    /// Interface for deep-cloning a message. This is implemented by all generated
    /// messages.
    /// </summary>
    public interface IDeepCloneable<T>
    {
        /// <summary>
        /// Creates a deep clone of this object.
        /// </summary>
        /// <returns>
        /// A deep clone of this object.
        /// </returns>
        T Clone();
    }
}
