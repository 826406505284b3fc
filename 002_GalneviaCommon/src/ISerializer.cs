/*
 * Declares a serializer contract whose output is an IBuffer that can be streamed or flattened into
 * one array.
 */
using System.IO;

namespace Galnevia.Common
{
    public interface ISerializer<T>
    {
        IBuffer Serialize(T obj);
        T DeSerialize(byte[] buffer);
    }

    public interface IBuffer
    {
        int Length { get; }
        void WriteToStream(Stream ostream);
        byte[] ToByteArray();
    }
}
