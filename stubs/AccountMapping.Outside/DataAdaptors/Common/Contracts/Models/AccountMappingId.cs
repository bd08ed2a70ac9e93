// Stands in for DataAdaptors.Common.Contracts.Models.AccountMappingId of the maker's outside contracts, which can't be had.
using System;

namespace DataAdaptors.Common.Contracts.Models
{
    /// <summary>
    /// Identifies an account mapping; its text form is read back by Parse.
    /// </summary>
    public readonly struct AccountMappingId : IEquatable<AccountMappingId>
    {
        private readonly Guid value;

        private AccountMappingId(Guid value)
        {
            this.value = value;
        }

        /// <summary>
        /// The id of no mapping.
        /// </summary>
        public static AccountMappingId Empty { get; } = new AccountMappingId(Guid.Empty);

        /// <summary>
        /// Reads an id written by ToString; throws FormatException on other text.
        /// </summary>
        public static AccountMappingId Parse(string text)
        {
            return new AccountMappingId(Guid.Parse(text));
        }

        public bool Equals(AccountMappingId other)
        {
            return value == other.value;
        }

        public override bool Equals(object obj)
        {
            return obj is AccountMappingId other && Equals(other);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return value.ToString("D");
        }
    }
}
