/*
 * Base record that may carry a list of extra property records in CharsLine, which is null when
 * there are none. Writing, sizing and copying all take that list into account. IsMinima writes the
 * record and then each child with the same arguments, OnEndRequest and IndexOf add the list's
 * sizes, and MarkType copies the list too. The generic lookups search the list by type, and two
 * static helpers build colors and walk byte buffers.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    ///<summary>
    ///LazyInit
    /// </summary>
    internal abstract class LazyInit : ToplevelBlock
	{
		#region Privates
		protected UrlRegistry CharsLine;
		#endregion

		#region Constructors
		internal LazyInit(int TypeIdentifier):base(TypeIdentifier, null, null)
		{
		}
		#endregion

		internal UrlRegistry CacheEnabled
		{
			get { return CharsLine; }
		}

		internal void FileCopy(UrlRegistry BagType)
		{
			CharsLine = BagType;	
		}

		internal override void IsMinima(RenderStatus DefaultCreator, BsonInfo BaseText, int ValueIndex)
		{
			base.IsMinima(DefaultCreator, BaseText, ValueIndex);
			if (CharsLine != null)
			{
                int fc = CharsLine.NumberUpdated;
				for (int i = 0; i < fc; i = checked(i + 1))
				{
					CharsLine[i].IsMinima(DefaultCreator, BaseText, ValueIndex);
				}
			}
		}

		protected override SetUpFixture NeedsDummy(HorzJoinRec Arguments)
		{
			// Copying a record that has children is refused here; MarkType is the path that also
			// copies the list.
			if (CharsLine != null)
				XlsMessages.ThrowException(XlsErr.ErrInternal);

			return base.NeedsDummy(Arguments);
		}

		internal virtual SetUpFixture MarkType(CachedMethods NumericValue, HorzJoinRec PaddingLeft)
		{
			// Calls base.NeedsDummy directly, skipping this class's override and its check, so
			// cloning works even when there are children.
			LazyInit ret = (LazyInit)base.NeedsDummy(PaddingLeft);

			if (CharsLine != null)
			{
				// LoadReferences builds the new list for NumericValue, then SetAssign is given the
				// source list and PaddingLeft.
				ret.CharsLine = CharsLine.LoadReferences(NumericValue);
				ret.CharsLine.SetAssign(CharsLine, PaddingLeft);
			}
			return ret;
		}

		internal override int OnEndRequest()
		{
			if (CharsLine == null)
				return base.OnEndRequest();

			return checked(base.OnEndRequest() + (int)CharsLine.LoggedInUser);
		}

		internal override int IndexOf()
		{
			if (CharsLine == null)
				return base.IndexOf();

			return checked(base.IndexOf() + (int)CharsLine.SetOnly);
		}

		/// <summary>
		/// Returns the last ExtraProperty in the list of this ExtraProperty that is of type T.
		/// If not found, returns null
		/// </summary>
		internal T TestAndInNotIn<T>() where T:LazyInit
		{
			if (CharsLine == null) return null;

			T ExtraProperty;
			if (CharsLine.CreateWriter<T>(out ExtraProperty)) return ExtraProperty;
			return null;
		}

		/// <summary>
		/// Returns the position of the last Extra Property in the list of this Extra Property that is of type T.
		/// If not found, returns -1
		/// </summary>
		internal int WriteArray<T>() where T:LazyInit
		{
			if (CharsLine == null) return -1;

			return CharsLine.Return<T>();
		}

		internal List<T> GetFlagsValues<T>() where T:LazyInit
		{
			// Returns a new empty list rather than null, so callers can iterate without a null
			// check.
			if (CharsLine == null) return new List<T>();

			return CharsLine.AtomOctal<T>();
		}

		static internal TUIColor WrapException(int Verifier)
		{
			// Takes the low three bytes in order and drops the top byte, so 0x00332211 gives
			// FromArgb(0x11, 0x22, 0x33).
			return TUIColor.FromArgb(Verifier & 0XFF, (Verifier >> 8) & 0xFF, (Verifier >> 16) & 0xFF);
		}

		static internal void FromHex(int DataOffset, int ObjectsIncr,
			MongoIndex LabelWidth, MongoIndex DesiredHeight, byte[] QuotedValue, ref byte[] SemicolonToken)
		{
			if (LabelWidth == null) return;

			// Starts two past DataOffset and steps by ObjectsIncr, which must be positive; with
			// DataOffset 2 and ObjectsIncr 4 the positions are 4, 8, 12 and onward while they are
			// below the buffer length.
			for (int i = checked(DataOffset + 2); i < QuotedValue.Length; i = checked(i + ObjectsIncr))
			{
				FakeObject.ParseOnUnix(i, LabelWidth, DesiredHeight, QuotedValue, SemicolonToken);
			}
		}
	}
}
