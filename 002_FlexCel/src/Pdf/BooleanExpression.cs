/*
 * Looks up a pair of ushort values read from a CircularList and applies the matching entry's two
 * actions at their two positions; SizeQualifier orders entries for binary search and
 * LeafMethodList maps a value to its index in a sorted array. BlobContext works in one of two
 * modes: once MakeRequest has set TextBuffer, both values are mapped through ModuleMetadata and
 * used as row and column of JobType; otherwise the first value's index picks a row and the second
 * value is binary-searched in it. TriggersFired and then WhenTransform must size JobType before
 * any lookup.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class SizeQualifier: IComparer<Int32JsonToken>
	{
		public static SizeQualifier CurrentLine = new SizeQualifier();

		#region IComparer<Int32JsonToken> Members

		/// <summary>
		/// Orders by TheHttpWriter alone, so every row searched with this comparer must be sorted
		/// ascending on that field.
		/// </summary>
		public int Compare(Int32JsonToken Forwarders, Int32JsonToken HasErrors)
		{
			return Forwarders.TheHttpWriter.CompareTo(HasErrors.TheHttpWriter);
		}

		#endregion
	}



	internal class BlobContext: ObjectEx
	{
		public Int32JsonToken[][] JobType;

		private ModuleMetadata TextBuffer;
		private ModuleMetadata PublicLink;

		internal void TriggersFired(int ParsedName)
		{
			JobType = new Int32JsonToken[ParsedName][];
		}

		internal void WhenTransform(int AutoHideDelay, int IsDesktopWin32)
		{
			JobType[AutoHideDelay] = new Int32JsonToken[IsDesktopWin32];
		}

		internal void MakeRequest(ModuleMetadata OldState)
		{
			TextBuffer = OldState;
		}

		internal void TestTicks(ModuleMetadata IsDisabled)
		{
			PublicLink = IsDisabled;
		}

		/// <summary>
		/// Substitution is the row chosen from the first value; ContentToShow and RangeValidator
		/// are the first and second values themselves; any miss returns false with a freshly
		/// constructed token.
		/// </summary>
		private bool TestSetByIndex(int Substitution, ushort ContentToShow, ushort RangeValidator, out Int32JsonToken ElseBlock)
		{
			if (TextBuffer != null)
			{
				int Targets = TextBuffer.DoInsert(ContentToShow);
				int Subscription = PublicLink.DoInsert(RangeValidator);
				// The column bound is taken from row 0, so this mode relies on every row having
				// that length.
				if (JobType.Length < 1 || Targets < 0 || Targets >= JobType.Length || Subscription < 0 || Subscription >= JobType[0].Length)
				{
					ElseBlock = new Int32JsonToken();
					return false;
				}

				ElseBlock = JobType[Targets][Subscription];
				return true;
			}

			// The probe carries only the field the comparer reads, e.g. a row with keys [4, 9, 12]
			// and RangeValidator 9 gives index 1.
			Int32JsonToken StepStatus = new Int32JsonToken();
			StepStatus.TheHttpWriter = RangeValidator;
			int Errorhandler = Array.BinarySearch(JobType[Substitution], StepStatus, SizeQualifier.CurrentLine);
			// BinarySearch returns a negative value when the key is absent.
			if (Errorhandler < 0)
			{
				ElseBlock = new Int32JsonToken();
				return false;
			}

			ElseBlock = JobType[Substitution][Errorhandler];
			return true;
		}


		#region Overrides

		public override bool BinaryToHex(CircularList ActiveArgument, GrantType JoinVariable, int NamespaceCount, int[] IsForwarder, int SelectionEnd, BrowserContext Member5, ushort NextMarker)
		{
			// Index of the value at position 0; in the TextBuffer mode it only has to be
			// non-negative, since the row then comes from TextBuffer instead.
			int ProfileResolved = NewBsonBoolean.AddToNamespace(ActiveArgument.TestOrWithAll(0));
			if (ProfileResolved < 0 || (TextBuffer == null && ProfileResolved >= JobType.Length)) return false;

			int Changed;
			// Changed becomes the offset of the second value, used both for the lookup and for the
			// second action.
			if(!ActiveArgument.WaitForCopy(Member5, NextMarker, out Changed)) return false;

			Int32JsonToken Token;
			if (! TestSetByIndex(ProfileResolved, ActiveArgument.TestOrWithAll(0), ActiveArgument.TestOrWithAll(Changed), out Token)) return false;

			// The first action is applied at offset 0, then the second at offset Changed.
			Token.AsyncOneWay.EscapesSpaces(ActiveArgument, 0);
			Token.Changes.EscapesSpaces(ActiveArgument, Changed);
			return true;
		}

		#endregion
	}

	internal class LeafMethodList: ExprClass
	{
		/// <summary>
		/// Must be filled in ascending order, because AddToNamespace binary-searches it.
		/// </summary>
		private ushort[] Checksum;
		
		public void InsertRange(int NumberToLimit)
		{
			Checksum = new ushort[NumberToLimit];
		}
		
		public void HasNestedTypes(int CreatedType, ushort JobStoreClass)
		{
			Checksum[CreatedType] = JobStoreClass;
		}

		#region Overrides
		public override int AddToNamespace(ushort ObjectsLoaded)	
		{
			// Returns the slot when found and a negative value otherwise, e.g. [3, 8, 20] gives 1
			// for 8 and a negative result for 5.
			return Array.BinarySearch(Checksum, ObjectsLoaded);
		}
		#endregion
	}
}
