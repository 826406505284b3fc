/*
 * Declares a predicate delegate that reports whether a T value passes.
 */
namespace Galnevia.Common
{
    public delegate bool Filter<T>(T source);
}
