using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Defines a MySmtpClient.
	/// </summary>
	internal struct MySmtpClient
	{
		/// <summary>
		/// Readonly fields keep the pair fixed after construction, so its hash cannot change while
		/// it is a dictionary key.
		/// </summary>
		private readonly int Value, Kind;

	
		/// <summary>
		/// Creates a new MySmtpClient from a value and a kind.
		/// </summary>
		/// <param name="value">Number part of the MySmtpClient.</param>
		/// <param name="kind">Type of MySmtpClient.</param>
		public MySmtpClient(int value, int kind)
		{
			Value = value;
			Kind = kind;
		}


		#region Overrides

		/// <summary>
		/// Overrides <see cref="Object.Equals(object)"/>.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is MySmtpClient)) return false;
			// Unboxes the value and defers to the == operator, so Equals and == always agree on
			// Value and Kind.
			return (MySmtpClient) obj == this;
		}

		/// <summary>
		/// Overrides <see cref="Object.GetHashCode()"/>
		/// </summary>
		public override int GetHashCode()
		{
			// Hashes the same two fields that == compares, so equal pairs produce equal hashes.
			return BadDest.PushObject(new int[] { Value, Kind });
		}

		#endregion

		#region Operators

		/// <summary>
		/// Compares two <see cref="MySmtpClient"/>.
		/// </summary>
		public static bool operator == (MySmtpClient a, MySmtpClient b)
		{
			// Two pairs are equal only when both the value and the kind match; (3, 1) differs from
			// (3, 2).
			return a.Value == b.Value && a.Kind == b.Kind;
		}

		/// <summary>
		/// Compares two MySmtpClients.
		/// </summary>
		public static bool operator != (MySmtpClient a, MySmtpClient b)
		{
            return !(a == b);
        }

		#endregion
	}
}
