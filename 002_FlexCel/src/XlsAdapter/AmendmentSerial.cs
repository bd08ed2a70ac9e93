/*
 * Two-level collections of items and their children, with cloning, XML output and calls passed
 * down to every element, plus a cell object that remaps a stored index when it is copied.
 * Murmur2Unsafe holds AssignExpr items, and each AssignExpr holds CompareFiles children.
 * GetSaveSize and GetSetting1 pass a call to every non-null item, which passes it on to every
 * non-null child. Cloning goes through IsOSSuspended, which creates a blank instance with IsDigit1
 * and copies the children into it. RejectOrder items link to AssociationRow items. Matching sets
 * YieldBlock on each linked row, and WrappingSearch keeps flagged rows and clears the flag again.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace FlexCel.XlsAdapter
{
	internal class DebuggerObject : BooleanNode
	{
		internal int RealInput
		{
			// Kept in the base storage under key 8.
			get { return GetOrCreateInputChars(8); }
			set { SetCode(8, value); }
		}

		internal override HttpCache TestBsonInt64(StopBuilder Mapped1, LeafAlias IsSetter)
		{
			DebuggerObject r = (DebuggerObject)base.TestBsonInt64(Mapped1, IsSetter);

			SubBarr TagNestPath = IsSetter.StepRanges;
			// If the target gives no StepRanges, the entry is added back into this object's own
			// PtClip collection.
			if (TagNestPath == null) TagNestPath = PtClip;
			r.ExpectInt32(PtClip, TagNestPath, IsSetter);
			r.PtClip = TagNestPath;

			return r;
		}

		/// <summary>
		/// Maps RealInput to a position in IsFinal.Endtime. The value 4 becomes 0, values above 4
		/// shift down by one, and out-of-range results fall back to 0. For example, 6 gives 5, 4
		/// gives 0 and 2 stays 2. That entry is cloned with DisabledState cleared and passed to
		/// PossiblyEmpty.Endtime.ShowUsage. The int it returns becomes the new RealInput.
		/// </summary>
		private void ExpectInt32(SubBarr IsFinal, SubBarr PossiblyEmpty, LeafAlias HasFiles)
		{
			int i = RealInput;
			if (i == 4) i = 0;
			if (i > 4) i--;
			if (i < 0 || i >= IsFinal.Endtime.BeginLine) i = 0;

			TextAnchorNode dv = (TextAnchorNode)HttpCache.ClearData(IsFinal.Endtime[i], HasFiles);
			dv.DisabledState = false;

			RealInput = PossiblyEmpty.Endtime.ShowUsage(dv);

			// Writes the new position back into the source entry, not into the clone.
			IsFinal.Endtime[i].StartY = RealInput;
		}
	}

	/// <summary>
	/// The objects on this list should follow the same copy pattern used in the Clone method.
	/// </summary>
	internal partial class Murmur2Unsafe<K, T> where K : CompareFiles where T : AssignExpr<K>
	{
		internal Murmur2Unsafe()
{
			BlobNotFound = new List<T>();
		}

		internal List<T> AInteger
		{
			get { return BlobNotFound; }
		}

		internal void GetSaveSize(FlexCel.Core.TXlsCellRange IdConvention, int AllEndpoints, int AttemptedValue, LeafAlias PipelineHooks)
		{
			// Null slots are skipped; they stay in the list.
			for (int i = 0; i < AInteger.Count; i++)
			{
				T lnk = AInteger[i];
				if (lnk != null) lnk.OnEnter1(IdConvention, AllEndpoints, AttemptedValue, PipelineHooks);
			}
		}

		internal virtual void GetProcessName(Murmur2Unsafe<K, T> WindowIsOpen, LeafAlias AllTargets)
		{
			for (int i = 0; i < BlobNotFound.Count; i++)
			{
				// Null items are not copied, so the clone's list can be shorter than this one and
				// its indexes can shift.
				if (BlobNotFound[i] != null) WindowIsOpen.BlobNotFound.Add((T)BlobNotFound[i].IsOSSuspended(AllTargets));
			}
		}

		internal void GetSetting1(int TriggerFlags, int SelectedItem, Fields ForumId)
		{
			for (int i = 0; i < AInteger.Count; i++)
			{
				T lnk = AInteger[i];
				if (lnk != null) lnk.SetColumns(TriggerFlags, SelectedItem, ForumId);
			}
		}

	}

	internal abstract partial class AssignExpr<T> where T : CompareFiles 
{
		protected AssignExpr()
{
			Interrupted = new List<T>();
		}

		internal void ReadSerString(AlignSym ReadMode, string ReadBufferFull, bool HadErrors)
		{
			// When there are no stored attributes, nothing is written at all, children included.
			if (AssemblyNameID == null) return;
			ReadMode.ClearValues(ReadBufferFull, true);
			foreach (DateTimeParser dr in AssemblyNameID)
			{
				// Attributes in the xmlns namespace are skipped. A stored cacheId is replaced by
				// the current Association value.
				if (!dr.BundlePipeline.Equals(XmlNS.xmlns, StringComparison.Ordinal))
				{
					if (dr.IdCounter.Equals("cacheId", StringComparison.Ordinal)) ReadMode.GetTagsFull("cacheId", Association);
					else ReadMode.GetImageBytes(dr.DisposeCalled, dr.BundlePipeline, dr.IdCounter, dr.PendingWrites);
				}
			}
			if (HadErrors)
			{
				ReadMode.Accept("refreshOnLoad", true);
				ReadMode.Accept("upgradeOnRefresh", true);
			}
			foreach (CompareFiles u in Interrupted)
			{
				u.TestAddition(ReadMode);
			}
			ReadMode.GetLanguage();
		}

		internal void OnEnter1(FlexCel.Core.TXlsCellRange IsConfigurable, int DateTimeField, int PrivateGetter, LeafAlias JsonEncode)
		{
			for (int i = 0; i < Interrupted.Count; i++)
			{
				T lnk = Interrupted[i];
				if (lnk != null) lnk.AnalyzeSeq(IsConfigurable, DateTimeField, PrivateGetter, JsonEncode);
			}
		}

		internal void SetColumns(int ContainerType, int SecretColumn, Fields AccessorAdd)
		{
			for (int i = 0; i < Interrupted.Count; i++)
			{
				T lnk = Interrupted[i];
				if (lnk != null) lnk.AppendFormat(ContainerType, SecretColumn, AccessorAdd);
			}
		}

		internal virtual AssignExpr<T> IsOSSuspended(LeafAlias MaximumValue)
		{
			AssignExpr<T> r = IsDigit1();

			for (int i = 0; i < Interrupted.Count; i++)
			{
				T lnk = Interrupted[i];
				// Children are cloned one by one and null children are dropped.
				if (lnk != null) r.Interrupted.Add((T)HttpCache.ClearData((HttpCache)lnk, MaximumValue));
			}

			if (AssemblyNameID != null)
			{
				// The clone gets its own array, filled entry by entry.
				r.AssemblyNameID = new DateTimeParser[AssemblyNameID.Length];
				for (int i = 0; i < AssemblyNameID.Length; i++)
				{
					r.AssemblyNameID[i] = AssemblyNameID[i];
				}
			}
			return r;
		}
	}

	internal class CompareFiles : DbResult
	{
		/// <summary>
		/// By default a child writes only its Parrot value.
		/// </summary>
		internal virtual void TestAddition(AlignSym Tracks) { Tracks.ConvertFrom(Parrot); }
		internal virtual void AnalyzeSeq(FlexCel.Core.TXlsCellRange SelectedIndex, int IsRejected, int RenderThreads, LeafAlias JsonEncode) { }
		internal virtual void AppendFormat(int RatingsCount, int TrueBool, Fields ApprovedScope) { }
	}

	internal partial class SomethingA:Murmur2Unsafe<SQLiteDelegate, AssociationRow>
	{
		internal SomethingA()
{
			HasCurrent = new Dictionary<long, AssociationRow>();
		}

		#region Public Methods

		internal void WrappingSearch()
		{
			// Walks backwards so that RemoveAt does not shift unvisited items. A row survives if
			// it is flagged by YieldBlock or has ZoneNumeric set. Its YieldBlock is reset, so a
			// row that was only flagged by Matching is removed on the following pass unless it is
			// flagged again.
			for (int i = AInteger.Count - 1; i >= 0; i--)
			{
				if (AInteger[i].YieldBlock || AInteger[i].ZoneNumeric) AInteger[i].YieldBlock = false;
				else AInteger.RemoveAt(i);
			}
		}
		#endregion


    }

	internal sealed partial class AssociationRow: AssignExpr<SQLiteDelegate>
	{
		#region Constructors
		public AssociationRow()
		{
		}
		#endregion

		#region IClonable methods

		internal override AssignExpr<SQLiteDelegate> IsDigit1()
		{
			return new AssociationRow();
		}
		#endregion

		#region Properties

		internal override long Association
		{
			// This value is what ReadSerString writes as cacheId.
			get { return MaxDaysInMonth; }
		}
		#endregion

		#region Internal Methods

		internal override AssignExpr<SQLiteDelegate> IsOSSuspended(LeafAlias HasFile)
		{
			AssociationRow r	= (AssociationRow)base.IsOSSuspended(HasFile);
			// YieldBlock is copied here because the base clone only copies children and
			// attributes.
			r.YieldBlock = YieldBlock;
			return r;
		}

		#endregion
    }

	internal class RejectOrder : Murmur2Unsafe<MockMailTarget, RoundFunction>
	{
		#region Constructors
		public RejectOrder()
		{
		}
		#endregion

		#region Public Methods

		internal void Matching()
		{
			// Items without a linked row are dropped. The rows of the others are flagged so that
			// SomethingA.WrappingSearch keeps them.
			for (int i = AInteger.Count - 1; i >= 0; i--)
			{
				if (AInteger[i].SourcePath == null) AInteger.RemoveAt(i);
				else AInteger[i].SourcePath.YieldBlock = true;
			}
		}

		#endregion


	}

	internal sealed partial class RoundFunction : AssignExpr<MockMailTarget>
	{
		#region Constructors
		public RoundFunction()
		{
		}
		#endregion

		#region Clone

		internal override AssignExpr<MockMailTarget> IsDigit1()
		{
			// The clone points at the same AssociationRow as the source.
			return new RoundFunction()
			{
				TestEvents = TestEvents,
			};
		}
		#endregion

		#region Properties
		internal AssociationRow SourcePath
		{
			get { return TestEvents; }
		}

		internal override long Association
		{
			get
			{
				// An unlinked item reports -1, which ReadSerString then writes as its cacheId.
				if (TestEvents == null) return -1;
				return TestEvents.Association;
			}
		}
		#endregion
    }
}
