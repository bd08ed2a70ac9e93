/*
 * Holds one SVG attribute as a kind (Graph) plus a value that, depending on the constructor used,
 * is a color, a number or a string; the two unused value fields keep Empty, 0 or null. IsAltGr
 * gives the attribute name for the kind, CreateThread gives a namespace for the href kind only,
 * and CopyTo formats the field that belongs to the kind. Both IsAltGr and CopyTo accept the same
 * 21 kinds, so a new kind needs a case in each.
 */
using System;


using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct SByteEnum
	{
		public readonly ProfileLevel Graph;
		public readonly TUIColor TrueValue;
		public readonly double ReferenceId;
		public readonly string Drawing;

		#region Constructors
		public SByteEnum(ProfileLevel Type, TUIColor Value)
		{
			Graph = Type;
			TrueValue = Value;
			ReferenceId = 0;
			Drawing = null;
		}

		public SByteEnum(ProfileLevel Type, double Value)
		{
			Graph = Type;
			TrueValue = TUIColor.Empty;
			ReferenceId = Value;
			Drawing = null;
		}

		public SByteEnum(ProfileLevel Type, string Value)
		{
			Graph = Type;
			TrueValue = TUIColor.Empty;
			ReferenceId = 0;
			Drawing = Value;
		}
		#endregion

		#region Operators
		/// <summary>
		/// All four fields take part, so entries of the same kind built with different value types
		/// are not equal.
		/// </summary>
		public static bool operator == (SByteEnum Left, SByteEnum Right)
		{
			return 
				Left.Graph == Right.Graph &&
				Left.TrueValue == Right.TrueValue &&
				Left.ReferenceId == Right.ReferenceId &&
				Left.Drawing == Right.Drawing;
		}

		public static bool operator != (SByteEnum Left, SByteEnum Right)
		{
			return !(Left == Right);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is SByteEnum)) return false;
			return ((SByteEnum)obj) == this;
		}

		public override int GetHashCode()
		{
			// Number and color entries carry a null string, which is hashed as 0 rather than
			// dereferenced.
			int strHash = (Drawing == null) ? 0 : Drawing.GetHashCode();
			return Sorted.AddEntries(new int[]{Graph.GetHashCode(), TrueValue.GetHashCode(), ReferenceId.GetHashCode(), strHash});
		}
		#endregion

		/// <summary>
		/// Maps the kind to its SVG attribute name; "offset", "stop-color" and "stop-opacity"
		/// belong to gradient stops, while the others cover coordinates, transforms, units, size,
		/// link, fill and stroke.
		/// </summary>
		internal string IsAltGr()
		{
			switch (Graph)
			{
				case ProfileLevel.Listener:
					return "offset";

				case ProfileLevel.ConditionTrue:
					return "stop-color";

				case ProfileLevel.Bracket:
					return "stop-opacity";

				case ProfileLevel.MHWND:
					return "x";

				case ProfileLevel.TenGen:
					return "y";

				case ProfileLevel.HasCurrent:
					return "x1";

				case ProfileLevel.MagicHeader:
					return "y1";

				case ProfileLevel.LPStruct:
					return "x2";

				case ProfileLevel.Postion:
					return "y2";

				case ProfileLevel.SecExHdlr:
					return "gradientTransform";

				case ProfileLevel.CurrentState:
					return "gradientUnits";

				case ProfileLevel.Linsiz:
					return "patternTransform";

				case ProfileLevel.RelyingParty:
					return "width";

				case ProfileLevel.SpinOutLow:
					return "height";

				case ProfileLevel.CryptoSetup:
					return "patternUnits";

				case ProfileLevel.RUNNING:
					return "href";

				case ProfileLevel.FCompGenx:
					return "fill";

				case ProfileLevel.Synchronizer:
					return "fill-opacity";

				case ProfileLevel.MessageNumber:
					return "stroke-width";

				case ProfileLevel.FtrCtr:
					return "stroke";

				case ProfileLevel.WithSource:
					return "stroke-opacity";

				// Any kind not listed is reported through FlxMessages as an internal error.
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return null;
			}
		}

		internal string CreateThread()
		{
			// Only the href kind needs a namespace (xlink); every other attribute returns null.
			switch (Graph)
			{
				case ProfileLevel.RUNNING:
					return "http://www.w3.org/1999/xlink";

				default:
					return null;
			}
		}

		internal string CopyTo()
		{
			// The kind decides which field holds the value, so CopyTo reads only that field.
			switch (Graph)
			{
				case ProfileLevel.Listener:
				case ProfileLevel.Bracket:
				case ProfileLevel.MHWND:
				case ProfileLevel.TenGen:
				case ProfileLevel.HasCurrent:
				case ProfileLevel.MagicHeader:
				case ProfileLevel.LPStruct:
				case ProfileLevel.Postion:
				case ProfileLevel.RelyingParty:
				case ProfileLevel.SpinOutLow:
				case ProfileLevel.Synchronizer:
				case ProfileLevel.MessageNumber:
				case ProfileLevel.WithSource:
					// Numeric kinds format ReferenceId, for example an offset built from 0.5 is
					// written from that double.
					return BsonObjectId.IsIgnored(ReferenceId);

				case ProfileLevel.ConditionTrue:
				case ProfileLevel.FCompGenx:
				case ProfileLevel.FtrCtr:
					// Color kinds (stop-color, fill, stroke) format TrueValue.
					return BsonObjectId.WithCount(TrueValue);

				case ProfileLevel.SecExHdlr:
				case ProfileLevel.CurrentState:
				case ProfileLevel.Linsiz:
				case ProfileLevel.CryptoSetup:
				case ProfileLevel.RUNNING:
					// Transform, units and href kinds already hold their final text and return it
					// unchanged.
					return Drawing;

				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return null;
			}
		}
	}
}
