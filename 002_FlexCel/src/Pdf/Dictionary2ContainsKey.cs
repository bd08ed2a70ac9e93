/*
 * Three ObjectEx subclasses act on the value at position 0 of a CircularList once NewBsonBoolean
 * has mapped it to a non-negative index: DerivedEvent adds a fixed delta, CrazyEncoder writes a
 * value taken from a table at that index, and SurfaceDiff tries a row of SecurityBuffer candidates
 * and hands the first match to EndOfWord1. Each returns false when the value is not found or the
 * index falls outside its table. Tables must be sized and filled through the internal setters
 * before any MoveCaretLeft call.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal abstract class ObjectEx: ShapeTool
	{
		/// <summary>
		/// Maps a value to an index; every subclass here treats a negative result as no match.
		/// </summary>
		internal ExprClass NewBsonBoolean;
	}

	internal class DerivedEvent: ObjectEx
	{
		public int PartitionKey;

		public override bool MoveCaretLeft(CircularList NavigateBack, GrantType IsWindows, int CurrentChar, BrowserContext ExampleText, ushort InitLocals)
		{
			int ProfileResolved = NewBsonBoolean.AddToNamespace(NavigateBack.TestOrWithAll(0));
			if (ProfileResolved < 0) return false; 

			// The sum is cast to ushort, so it wraps modulo 65536, e.g. 65535 plus 2 gives 1.
			NavigateBack.Release(0, (ushort)(NavigateBack.TestOrWithAll(0) + PartitionKey));
			return true;
		}
	}

	internal class CrazyEncoder: ObjectEx
	{
		private int[] InternalIpCmd;

		internal void CreateHandle(int DefaultCreator)
		{
			InternalIpCmd = new int[DefaultCreator];
		}

		internal void NormalIf3(int AsBsonMaxKey, short RealmUrl)
		{
			InternalIpCmd[AsBsonMaxKey] = RealmUrl;
		}

		#region Overrides
		public override bool MoveCaretLeft(CircularList IsImported, GrantType SecurePassword, int AddinManager, BrowserContext ExtraMembers, ushort NavigateToData)
		{
			int ProfileResolved = NewBsonBoolean.AddToNamespace(IsImported.TestOrWithAll(0));
			if (ProfileResolved < 0 || ProfileResolved >= InternalIpCmd.Length) return false; 

			// Negative table entries wrap on the ushort cast, e.g. -1 becomes 65535.
			IsImported.Release(0, (ushort)InternalIpCmd[ProfileResolved]);
			return true;
		}
		#endregion
	}

	internal class SurfaceDiff: ObjectEx
	{
		private SecurityBuffer[][] StateExecuting;

		internal void ExecuteAsync(int LiteralValue)
		{
			StateExecuting = new SecurityBuffer[LiteralValue][];
		}

		internal void CreatePopup(int IsDefinition, int SchedulerName)
		{
			StateExecuting[IsDefinition] = new SecurityBuffer[SchedulerName];
		}

		internal void TextSpecBasics(int NumPages, int Unloaded, ushort[] MaxBatchSize, ushort NullTwo)
		{
			StateExecuting[NumPages][Unloaded] = new SecurityBuffer(MaxBatchSize, NullTwo);
		}

		#region Overrides
		public override bool MoveCaretLeft(CircularList ActionMethod, GrantType String1, int SaveAs, BrowserContext EmptyTemplate, ushort HasLayoutInfo)
		{
			int ProfileResolved = NewBsonBoolean.AddToNamespace(ActionMethod.TestOrWithAll(0));
			if (ProfileResolved < 0 || ProfileResolved >= StateExecuting.Length) return false;

			SecurityBuffer[] FinalState = StateExecuting[ProfileResolved];
			for (int i = 0; i < FinalState.Length; i++)
			{
				int IndexValue;
				// Candidates are tried with ConvertImport in row order, and the first success
				// wins, so earlier entries take priority.
				if(FinalState[i].ConvertImport(ActionMethod, 1, EmptyTemplate, HasLayoutInfo, out IndexValue))
				{
					// The count passed is one more than the candidate's BufferPtr length, e.g. 3
					// for a two-element array, together with the IndexValue from ConvertImport.
					ActionMethod.EndOfWord1(0, IndexValue, (FinalState[i].BufferPtr.Length + 1), FinalState[i].NameConfigName, EmptyTemplate, HasLayoutInfo);
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}
