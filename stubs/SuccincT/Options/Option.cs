// Stands in for SuccincT.Options.Option<T> of the SuccincT package, which the NuGet registry here does not serve.
using System;
using System.Collections.Generic;

namespace SuccincT.Options
{
    /// <summary>
    /// A value that is either present (Some) or absent (None).
    /// </summary>
    public sealed class Option<T> : IEquatable<Option<T>>
    {
        private readonly T value;

        private Option(bool hasValue, T value)
        {
            HasValue = hasValue;
            this.value = value;
        }

        public static Option<T> None()
        {
            return new Option<T>(false, default(T));
        }

        public static implicit operator Option<T>(T value)
        {
            return new Option<T>(true, value);
        }

        public bool HasValue { get; }

        /// <summary>
        /// Gives the value through <paramref name="result"/> and returns true when there is one.
        /// </summary>
        public bool Match(out T result)
        {
            result = value;
            return HasValue;
        }

        public T OrValue(T fallback)
        {
            return HasValue ? value : fallback;
        }

        /// <summary>
        /// Gives the value, or the result of <paramref name="fallback"/> (which may throw) when there is none.
        /// </summary>
        public T OrValue(Func<T> fallback)
        {
            return HasValue ? value : fallback();
        }

        public bool Equals(Option<T> other)
        {
            return !(other is null)
                && HasValue == other.HasValue
                && (!HasValue || EqualityComparer<T>.Default.Equals(value, other.value));
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Option<T>);
        }

        public override int GetHashCode()
        {
            return HasValue ? EqualityComparer<T>.Default.GetHashCode(value) : 0;
        }
    }
}
