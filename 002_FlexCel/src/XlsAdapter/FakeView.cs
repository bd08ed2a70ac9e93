/*
 * Holds one value whose kind is fixed by the constructor used: a bare flag (Mta2sta or MarshalAs
 * from the bool), an int, an OtherMap, or a bool plus byte array. Typed getters check the kind
 * first and throw ErrValueIsNotOfType on a mismatch. The bool kind properties let callers test the
 * kind without throwing. Equals and GetHashCode work from the kind plus its payload, and OddPow
 * copies through the copy constructor.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class FakeView
	{
		/// <summary>
		/// The kind tag decides which of the other fields carry meaning, and it never changes after
		/// construction.
		/// </summary>
		private readonly OperatorCast scopeSensitivity;
		/// <summary>
		/// Holds the int payload for SkipCheck, and for ArgNamesCache holds the bool as 1 or 0.
		/// </summary>
		private readonly int staticName;
		private readonly byte[] isInUpdate;
		private readonly OtherMap elementMethod;

		#region Constructor

		public FakeView(bool methodAddedToStack)
		{
			// true gives the Mta2sta kind and false gives MarshalAs; neither stores a payload.
			scopeSensitivity = methodAddedToStack ? OperatorCast.Mta2sta : OperatorCast.MarshalAs;
		}

		public FakeView(int EpochSecond)
		{
			scopeSensitivity = OperatorCast.SkipCheck;
			staticName = EpochSecond;
		}

		public FakeView(OtherMap entryPointSet)
		{
			scopeSensitivity = OperatorCast.EndLocation;
			elementMethod = entryPointSet;
		}

		public FakeView(bool EntitiesTotal, byte[] BitLength)
		{
			scopeSensitivity = OperatorCast.ArgNamesCache;
			isInUpdate = BitLength;
			staticName = EntitiesTotal ? 1 : 0;
		}

		public FakeView(FakeView FIDOActive)
		{
			scopeSensitivity = FIDOActive.scopeSensitivity;
			staticName = FIDOActive.staticName;
			elementMethod = FIDOActive.elementMethod;
			// The array is duplicated, so the copy and the source do not share byte storage.
			if (FIDOActive.isInUpdate != null)
			{
				isInUpdate = new byte[FIDOActive.isInUpdate.Length];
				FIDOActive.isInUpdate.CopyTo(isInUpdate, 0);
			}
		}
		#endregion

		#region Special generic constructors

		/// <summary>
		/// Creates an instance of FakeView
		/// </summary>
		public static FakeView CreateInstance => new FakeView(true);
		#endregion

		/// <summary>
		/// Every typed getter calls this guard first; the exception reports both the expected kind
		/// and the actual kind.
		/// </summary>
		private void ReadScopes(OperatorCast desiredValue)
		{
			if (scopeSensitivity != desiredValue)
				FlxMessages.ThrowException(FlxErr.ErrValueIsNotOfType, PathIsEmpty.FatalFormat(typeof(OperatorCast), desiredValue), PathIsEmpty.FatalFormat(typeof(OperatorCast), scopeSensitivity));
		}

		public int StaticName
		{
			get
			{
				ReadScopes(OperatorCast.SkipCheck);
				return staticName;
			}
		}

		public OtherMap ElementMethod
		{
			get
			{
				ReadScopes(OperatorCast.EndLocation);
				return elementMethod;
			}
		}

		public byte[] IsInUpdate
		{
			get
			{
				ReadScopes(OperatorCast.ArgNamesCache);
				return isInUpdate;
			}
		}

		/// <summary>
		/// Reads back the bool that was passed to the ArgNamesCache constructor, stored in
		/// staticName.
		/// </summary>
		public bool FontSize
		{
			get
			{
				ReadScopes(OperatorCast.ArgNamesCache);
				return staticName != 0;
			}
		}

		public bool NumberUpdated => scopeSensitivity == OperatorCast.SkipCheck;

		public bool ConfigManager => scopeSensitivity == OperatorCast.EndLocation;

		public bool Grocery => scopeSensitivity == OperatorCast.ArgNamesCache;

		public bool HandleSize => scopeSensitivity == OperatorCast.Mta2sta;

		public FakeView OddPow() => new FakeView(this);
		public override bool Equals(Object dirtyValue)
		{
			FakeView obj = dirtyValue as FakeView;
			if (obj == null) return false;
			// The kinds are compared, and for the int, object and byte-array kinds the stored values too.
			if (scopeSensitivity != obj.scopeSensitivity) return false;

			switch (scopeSensitivity)
			{
				case OperatorCast.MarshalAs:
					return obj.scopeSensitivity == OperatorCast.MarshalAs;

				case OperatorCast.SkipCheck:
					return obj.NumberUpdated && staticName == obj.staticName;

				case OperatorCast.EndLocation:
					return obj.ConfigManager && Object.Equals(elementMethod, obj.elementMethod);

				case OperatorCast.ArgNamesCache:
					return obj.Grocery && staticName == obj.staticName && isInUpdate == obj.isInUpdate;

				case OperatorCast.Mta2sta:
					return obj.HandleSize;

				default:
					return false;
			}
		}

		/// <summary>
		/// The two flag kinds return the constants 0 and 1, which matches Equals comparing them by
		/// kind alone. The other kinds hash their payload, and an unlisted kind hashes its own
		/// number.
		/// </summary>
		public override int GetHashCode()
		{
			switch (scopeSensitivity)
			{
				case OperatorCast.MarshalAs:
					return 0;

				case OperatorCast.SkipCheck:
					return CastType.StaticCall(staticName);

				case OperatorCast.EndLocation:
					return elementMethod.GetHashCode();

				case OperatorCast.ArgNamesCache:
					return isInUpdate.GetHashCode();

				case OperatorCast.Mta2sta:
					return 1;

				default:
					return CastType.StaticCall((int)scopeSensitivity);
			}
		}
	}

}
