/*
 * Holds two VariantType subclasses that scale one evaluated argument by the sine or tangent of
 * another, plus several formula-related containers. CachedMethods, ContentFolder and GraphVizNode
 * hold MyTable fields; they compare field by field with Object.Equals, hash the same fields
 * through Executor.TestMapField, and copy themselves by calling GetRanges with a _Source on each
 * non-null table. OEM_ID and PoolFiber are lists of those items with ordered, element-wise
 * equality and a hash built from each element. Copying a whole ContentFolder or GraphVizNode also
 * passes its first member through HandleSubCount.
 */
using System;
using System.Collections.Generic;
using System.Security;

namespace FlexCel.Core
{
#region InstallCommand

	/// <summary>
	/// Multiplies a value by the sine of an angle.
	/// </summary>
	internal class InstallCommand : VariantType 
	{
		/// <summary>
		/// Evaluates TotalBytes and IsFiltering with the same three arguments. The IsFiltering
		/// result goes through CommandMode1 before Math.Sin, and the product of the two is
		/// returned.
		/// </summary>
		protected override double GetPrevious(int DHCP, TDrawingRelativeRect Rabbit, Guid OOB)
		{
			return TotalBytes.KeyIsValid(DHCP, Rabbit, OOB) * Math.Sin(CommandMode1(IsFiltering.KeyIsValid(DHCP, Rabbit, OOB)));
		}

		internal override string MinusKey1()
		{
			return "sin";
		}

		public override BigDecimalOps ExecuteGit(_Source Ok) 
		{
			// Passes a new InstallCommand rather than this one, so SqlType works on a separate
			// instance.
			return SqlType(new InstallCommand(), Ok);
		}
	}
	#endregion

#region BinderNarc

	/// <summary>
	/// Multiplies a value by the tangent of an angle.
	/// </summary>
	internal class BinderNarc : VariantType 
	{
		protected override double GetPrevious(int UpdateCallback, TDrawingRelativeRect Slot, Guid DynamicBrainItemIdNonce)
		{
			// Math.Tan does not throw near odd multiples of pi/2; it returns very large values, so
			// the product can become huge.
			return TotalBytes.KeyIsValid(UpdateCallback, Slot, DynamicBrainItemIdNonce) * Math.Tan(CommandMode1(IsFiltering.KeyIsValid(UpdateCallback, Slot, DynamicBrainItemIdNonce)));
		}

		internal override string MinusKey1()
		{
			return "tan";
		}

		public override BigDecimalOps ExecuteGit(_Source NightlyBuild) 
		{
			return SqlType(new BinderNarc(), NightlyBuild);
		}
	}
	#endregion

#region CachedMethods

	internal class CachedMethods
	{
		internal MyTable StringToValue;
		internal MyTable Arrays;
		internal MyTable StoredAclKey;
		internal MyTable SyntaxErrors;

		/// <summary>
		/// Equal only when all four tables match; Object.Equals treats two nulls as equal, so
		/// missing tables on both sides still compare equal.
		/// </summary>
		public override bool Equals(object StandardArea)
		{
			var B = StandardArea as CachedMethods;
			if (B == null) return false;


			if (!Object.Equals(StringToValue, B.StringToValue)) return false;
			if (!Object.Equals(Arrays, B.Arrays)) return false;
			if (!Object.Equals(StoredAclKey, B.StoredAclKey)) return false;
			if (!Object.Equals(SyntaxErrors, B.SyntaxErrors)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			// Hashes exactly the four fields that Equals compares, keeping hashing consistent with
			// equality.
			return Executor.TestMapField(StringToValue, Arrays, StoredAclKey, SyntaxErrors);
		}

		/// <summary>
		/// Null tables stay null in the copy; every other table is replaced by its GetRanges result
		/// for ScriptSource.
		/// </summary>
		public CachedMethods CreateExpando(_Source ScriptSource)
		{
			var B = new CachedMethods();
			if (StringToValue != null) B.StringToValue = StringToValue.GetRanges(ScriptSource);
			if (Arrays != null) B.Arrays = Arrays.GetRanges(ScriptSource);
			if (StoredAclKey != null) B.StoredAclKey = StoredAclKey.GetRanges(ScriptSource);
			if (SyntaxErrors != null) B.SyntaxErrors = SyntaxErrors.GetRanges(ScriptSource);
			return B;
		}
	}
	#endregion

#region OEM_ID

	internal class OEM_ID: List<AbstractMargin>
	{
		public override bool Equals(object D)
		{
			var B = D as OEM_ID;
			if (B == null) return false;

			// Lists of different length are unequal. Otherwise elements are compared in order, so
			// the same items in another order are unequal.
			if (B.Count != Count) return false;
			for (int i = 0; i < Count; i++)
				if (!Object.Equals(this[i], B[i])) return false;
			return true;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Starts from Count and folds each element as Result*31+hash, with null counting
				// as 0. For two elements hashing to 5 and 7 this gives (2*31+5)*31+7 = 2084;
				// unchecked lets the value wrap on overflow.
				int Result = Count;
				for (int i = 0; i < Count; i++)
				{
					Result = Result * 31 + (this[i] == null ? 0 : this[i].GetHashCode());
				}
				return Result;
			}
		}
	}

	#endregion

#region ContentFolder

	internal class ContentFolder: AbstractMargin
	{
		internal MyTable SmallInt;
		internal MyTable IsLifted;
		internal MyTable Alignment;
		internal MyTable TexCoords;
		internal MyTable InitProvided;
		internal MyTable Chars;



		public override bool Equals(object Y)
		{
			var B = Y as ContentFolder;
			if (B == null) return false;
			// LoadFrom from the base class is compared first, then the six tables.
			if (!Object.Equals(LoadFrom, B.LoadFrom)) return false;

			if (!Object.Equals(SmallInt, B.SmallInt)) return false;
			if (!Object.Equals(IsLifted, B.IsLifted)) return false;
			if (!Object.Equals(Alignment, B.Alignment)) return false;
			if (!Object.Equals(TexCoords, B.TexCoords)) return false;
			if (!Object.Equals(InitProvided, B.InitProvided)) return false;
			if (!Object.Equals(Chars, B.Chars)) return false;
			return true;
		}

		public override int GetHashCode()
		{
			return Executor.TestMapField(LoadFrom, SmallInt, IsLifted, Alignment, TexCoords, InitProvided, Chars);
		}

		internal override AbstractMargin ExtensionTest2(_Source HeaderText)
		{
			var B = new ContentFolder();
			// HandleSubCount is called on LoadFrom directly, so LoadFrom must be set before
			// copying, while the tables below are only copied when present.
			B.LoadFrom = LoadFrom.HandleSubCount(HeaderText);
			if (SmallInt != null) B.SmallInt = SmallInt.GetRanges(HeaderText);
			if (IsLifted != null) B.IsLifted = IsLifted.GetRanges(HeaderText);
			if (Alignment != null) B.Alignment = Alignment.GetRanges(HeaderText);
			if (TexCoords != null) B.TexCoords = TexCoords.GetRanges(HeaderText);
			if (InitProvided != null) B.InitProvided = InitProvided.GetRanges(HeaderText);
			if (Chars != null) B.Chars = Chars.GetRanges(HeaderText);
			return B;
		}
	}
	#endregion

#region PoolFiber

	internal class PoolFiber: List<GraphVizNode>
	{
		public override bool Equals(object RefreshToken)
		{
			var B = RefreshToken as PoolFiber;
			if (B == null) return false;

			// Uses the same length check and ordered comparison as OEM_ID, and the same 31-based
			// hash below.
			if (B.Count != Count) return false;
			for (int i = 0; i < Count; i++)
				if (!Object.Equals(this[i], B[i])) return false;
			return true;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int Result = Count;
				for (int i = 0; i < Count; i++)
				{
					Result = Result * 31 + (this[i] == null ? 0 : this[i].GetHashCode());
				}
				return Result;
			}
		}
	}

	#endregion

#region GraphVizNode

	/// <summary>
	/// Pairs a SkillDialog with an optional table; PoolFiber holds lists of these.
	/// </summary>
	internal class GraphVizNode
	{
		internal SkillDialog EndEventNumber;
		internal MyTable RETURN;

		public override bool Equals(object DocumentComments)
		{
			var B = DocumentComments as GraphVizNode;
			if (B == null) return false;
			if (!Object.Equals(EndEventNumber, B.EndEventNumber)) return false;

			if (!Object.Equals(RETURN, B.RETURN)) return false;
			return true;
		}

		public override int GetHashCode()
		{
			return Executor.TestMapField(EndEventNumber, RETURN);
		}

		internal GraphVizNode SetDefinition(_Source BothRight)
		{
			var B = new GraphVizNode();
			// EndEventNumber must be non-null because HandleSubCount is called on it directly;
			// RETURN is copied only if present.
			B.EndEventNumber = EndEventNumber.HandleSubCount(BothRight);
			if (RETURN != null) B.RETURN = RETURN.GetRanges(BothRight);
			return B;
		}
	}
	#endregion
}
