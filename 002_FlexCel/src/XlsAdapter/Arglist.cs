using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A union of common types for a struct.
	/// </summary>
	internal class Arglist
	{
		/// <summary>
		/// fType decides which fields matter and which getters work; the getters throw when asked
		/// for another type.
		/// </summary>
		private ETagDto fType;
		private int fInt;
		private byte[] fSiteBase;
		private GetMoreMessage fStatement;

		/// <summary>
		/// Creates a new boolean Arglist.
		/// </summary>
		public Arglist(bool HasOverloads)
		{
			// True and false get different type tags, so AppDomainID is true only for an Arglist
			// built from true.
			if (HasOverloads) fType = ETagDto.NeedsRelayout;
			else fType = ETagDto.Percent;
		}

		/// <summary>
		/// Creates a new int Arglist.
		/// </summary>
        public Arglist(int ErrorStream)
		{
			fType = ETagDto.IsInCallback;
			fInt = ErrorStream;
		}

		/// <summary>
		/// Creates a new Arglist holding an unknown FormulaConstant has holding a ptg stream.
		/// </summary>
		public Arglist(GetMoreMessage CanUndo)
		{
			fType = ETagDto.Alternatives;
			fStatement = CanUndo;
		}

		/// <summary>
		/// Creates a new int and byte[] Arglist.
		/// </summary>
        public Arglist(bool BsonType, byte[] SiteBase)
		{
			fType = ETagDto.CommitPosition;
			fSiteBase = SiteBase;
			// The flag is kept in fInt as 1 or 0, and Explain reads it back as fInt != 0.
			if (BsonType) fInt = 1;
			else fInt = 0;
		}


		/// <summary>
		/// Deep copies an existing Arglist.
		/// </summary>
		public Arglist(Arglist MinRange)
		{
			fType = MinRange.fType;
			fInt = MinRange.fInt;
			fStatement = MinRange.fStatement;
			if (MinRange.fSiteBase != null)
			{
				// The array is cloned, so changing one copy's bytes never reaches the other.
				fSiteBase = new byte[MinRange.fSiteBase.Length];
				MinRange.fSiteBase.CopyTo(fSiteBase, 0);
			}
		}

		private void KeyDown3(ETagDto CaseLabels)
		{
			// Throws when the stored tag is not the requested one. The message names the requested
			// tag first, then the stored one.
			if (fType != CaseLabels) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrValueIsNotOfType, new object[] { FlexCel.Core.BooleanPattern.Querystring(typeof(ETagDto), CaseLabels), FlexCel.Core.BooleanPattern.Querystring(typeof(ETagDto), fType) });
		}


		/// <summary>
		/// Creates an empty Arglist of type Boolean.
		/// </summary>
        public static Arglist EnumBraceStyle
		{
			get {return new Arglist(true);}
		}

		/// <summary>
		/// Gets the int value inside this Arglist. May throw an exception if the type is not int.
		/// </summary>
        public int Nester
		{
            get { KeyDown3(ETagDto.IsInCallback); return fInt; }
		}

		/// <summary>
		/// Gets the GetMore Message inside this Arglist. May throw an exception if the type is not GetMoreMessage.
		/// </summary>
		public GetMoreMessage GrandParent
		{
            get { KeyDown3(ETagDto.Alternatives); return fStatement; }
		}

		/// <summary>
		/// Gets the byte[] value inside this Arglist. May throw an exception if the type is not byte[].
		/// </summary>
		public byte[] MagicDate
		{
            get { KeyDown3(ETagDto.CommitPosition); return fSiteBase; }
		}

		/// <summary>
		/// Gets the bool value inside this Arglist. May throw an exception if the type is not {int, byte[]}.
		/// </summary>
		public bool Explain
		{
            get { KeyDown3(ETagDto.CommitPosition); return fInt != 0; }
		}

        /// <summary>
        /// Gets if this Arglist is a int or not.
        /// </summary>
        public bool RouteName
        {
            get { return fType == ETagDto.IsInCallback; }
        }

        /// <summary>
        /// Gets if this Arglist is a UnknownFormula or not.
        /// </summary>
        public bool RBraceToken
        {
            get { return fType == ETagDto.Alternatives; }
        }

        /// <summary>
        /// Gets if this Arglist is a {int, byte[]} or not.
        /// </summary>
        public bool Account
        {
            get { return fType == ETagDto.CommitPosition; }
        }

        /// <summary>
        /// Gets if this Arglist is a bool or not.
        /// </summary>
        public bool AppDomainID
        {
            get { return fType == ETagDto.NeedsRelayout; }
        }



		/// <summary>
		/// Returns a copy of this Arglist.
		/// </summary>
		/// <returns></returns>
		public Arglist GetDatabases()
		{
			return new Arglist(this);
		}

		#region IComparable Members

		/// <summary>
		/// Compares 2 Arglist.
		/// Don't modify the inner arrays for types {int, byte[]}, or they won't compare equal with the other objects that use that inner array.
		/// </summary>
		public override bool Equals(object DefaultKey)
		{
			Arglist bc = DefaultKey as Arglist;
			if (bc == null) return false;
			// Arglists with different type tags never compare equal.
			if (fType != bc.fType) return false;

			switch (fType)
			{
				case ETagDto.Percent:
                    return bc.fType == ETagDto.Percent;

                case ETagDto.IsInCallback:
                    return fInt == bc.fInt;

                case ETagDto.Alternatives:
                    return object.Equals(fStatement, bc.fStatement);

                case ETagDto.CommitPosition:
                    return fInt == bc.fInt && fSiteBase == bc.fSiteBase;

				case ETagDto.NeedsRelayout:
                    return bc.AppDomainID;
			}
			// A tag not listed above never compares equal, not even to an Arglist with the same
			// tag.
			return false;
		}
		
		/// <summary>
		/// Gets the hash code for this Arglist.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			switch (fType)
			{
				case ETagDto.Percent:
					return 0;

				case ETagDto.IsInCallback:
					return FlexCel.Core.PopType.IsModule(new int[] { fInt });

				case ETagDto.Alternatives:
					return fStatement.GetHashCode();

				case ETagDto.CommitPosition:
					// Arrays hash by reference, so this hash stays the same when the bytes inside
					// change.
					return fSiteBase.GetHashCode();

                case ETagDto.NeedsRelayout:
                    return 1;

				default:
					// Any other tag hashes from its numeric value alone.
					return FlexCel.Core.PopType.IsModule(new int[] { (int)fType });
			}
		}

        #endregion
    }
}
