/*
 * Models PDF function objects and writes them out. JsonConverter holds the function type, Domain
 * and Range, and compares and hashes them by value, so two functions with equal contents are
 * treated as equal. OperName writes the object in a fixed order. It reserves an object id once,
 * writes the common entries, lets the subclass add its own entries through HomeIs, closes the
 * dictionary, then calls the GetFullPath hook. MappingEngine is a type 3 function built from child
 * functions, which it writes as references to their own object ids.
 */
using System;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal abstract class JsonConverter : IComparable
	{
        protected readonly int TemplateFiles;
		protected double[] VisibleObjects;
		protected double[] SavedHome;
		/// <summary>
		/// Object id, 0 until LineNumbers first reserves one; after that it stays fixed, so every
		/// reference to this function points to the same object.
		/// </summary>
		public int OneWay;
		protected abstract void HomeIs(Scanline JobGroup, InputKind Pipeline, bool SearchTerm);

        protected JsonConverter(int IsFiltering, double[] MaxMessageSize, double[] Firstname)
		{
			TemplateFiles = IsFiltering;
			VisibleObjects = MaxMessageSize;
			SavedHome = Firstname;
		}

		public virtual int CompareTo(object RequestId)
		{
			JsonConverter fu1 = RequestId as JsonConverter;
			// A non-JsonConverter argument, including null, sorts before this one.
			if (fu1 == null) return 1;
			int result;
			if ((result = TemplateFiles.CompareTo(fu1.TemplateFiles)) != 0) return result;
			if ((result = PushNegation.PathsEqual(VisibleObjects, fu1.VisibleObjects)) != 0) return result;
			if ((result = PushNegation.PathsEqual(SavedHome,fu1.SavedHome)) != 0) return result;
			return 0;
		}

		public override bool Equals(object LineCount)
		{
            return CompareTo(LineCount) == 0;
		}

		protected static int CreateJToken(double[] ThreadLocks)
		{
			// A null array hashes to 0. For example, {1.0} gives 0 * 31 + (1.0).GetHashCode().
			if (ThreadLocks == null) return 0;
			// Hashes the array contents, so arrays equal by value hash the same.
			int h = 0;
			foreach (double d in ThreadLocks) h = unchecked(h * 31 + d.GetHashCode());
			return h;
		}

		public override int GetHashCode()
		{
			return DockContainer.GetConventions(TemplateFiles.GetHashCode(), CreateJToken(VisibleObjects), CreateJToken(SavedHome));
		}

		public void OperName(Scanline TestClient, InputKind IndexLocals, bool WriteCount3)
		{
			LineNumbers(IndexLocals);
			DeniedToHandle.OnConnected(IndexLocals, TestClient, OneWay);
			
			LeafEndPreComp.DoDeactivated(TestClient);

			LeafEndPreComp.TestFile(TestClient, TPdfToken.FunctionTypeName, TemplateFiles);
			if (VisibleObjects != null) LeafEndPreComp.RemoveAllLinks(TestClient, TPdfToken.DomainName, SparkleDelay.PopFront(VisibleObjects, true));
			if (SavedHome != null) LeafEndPreComp.RemoveAllLinks(TestClient, TPdfToken.RangeName, SparkleDelay.PopFront(SavedHome, true));
			
			// Subclass entries go inside the dictionary, before it is closed. GetFullPath runs
			// after it is closed and before the object ends.
			HomeIs(TestClient, IndexLocals, WriteCount3);

			LeafEndPreComp.DoResolveName(TestClient);
			GetFullPath(TestClient, IndexLocals, WriteCount3);
			DeniedToHandle.ResetColor(TestClient);
		}

		protected virtual void GetFullPath(Scanline WriteState, InputKind MainAssembly, bool FastMod)
		{
		}

        internal void LineNumbers(InputKind AssignmentsId)
		{
			if (OneWay == 0) OneWay = AssignmentsId.GetAdapter() + 0;
		}
	}

	internal class MappingEngine : JsonConverter
	{
		private JsonConverter[] DRightToLeft;
		private double[] StartRowKey;
		private double[] Comparison;

        internal MappingEngine(double[] AXFormats, double[] Objects, JsonConverter[] UpdateObject, double[] RemoveMethod, double[] VisualTop) :
			base(3, AXFormats, Objects)
		{
			DRightToLeft = UpdateObject;
			StartRowKey = RemoveMethod;
			Comparison = VisualTop;
		}

		public override int CompareTo(object HasClrType)
		{
			int result = base.CompareTo(HasClrType);
			if (result != 0) return result;
			MappingEngine fu1 = HasClrType as MappingEngine;
			// Children are compared by count first, then one by one. Bounds and Encode are
			// compared only when all children are equal.
			if ((result = DRightToLeft.Length.CompareTo(fu1.DRightToLeft.Length)) != 0) return result;
			for (int i = 0; i < DRightToLeft.Length; i++)
				if ((result = DRightToLeft[i].CompareTo(fu1.DRightToLeft[i])) != 0) return result;
			if ((result = PushNegation.PathsEqual(StartRowKey, fu1.StartRowKey)) != 0) return result;
			if ((result = PushNegation.PathsEqual(Comparison, fu1.Comparison)) != 0) return result;
			return result;
		}

		public override int GetHashCode()
		{
			int h = DRightToLeft.Length;
			foreach (JsonConverter fu1 in DRightToLeft) h = unchecked(h * 31 + fu1.GetHashCode());
			return DockContainer.GetConventions(TemplateFiles, CreateJToken(VisibleObjects), CreateJToken(SavedHome), h, CreateJToken(StartRowKey), CreateJToken(Comparison));
		}

		protected override void HomeIs(Scanline Artist, InputKind SomeMethod, bool HasGet)
		{
			LeafEndPreComp.RemoveAllLinks(Artist, TPdfToken.FunctionsName, SepCodSym.AssignSetting(TPdfToken.OpenArray) + OpenService(Artist, SomeMethod) + SepCodSym.AssignSetting(TPdfToken.CloseArray));
			LeafEndPreComp.RemoveAllLinks(Artist, TPdfToken.BoundsName, SparkleDelay.PopFront(StartRowKey, true));
			LeafEndPreComp.RemoveAllLinks(Artist, TPdfToken.EncodeName, SparkleDelay.PopFront(Comparison, true));
		}

		/// <summary>
		/// Each child is given its own object id here if it has none yet. The references are
		/// separated by spaces and placed between the array brackets by HomeIs.
		/// </summary>
		private string OpenService(Scanline PreviousLevel, InputKind IsolationLevel)
		{
			StringBuilder AccTabName = new StringBuilder(DRightToLeft.Length * 10);
			foreach (JsonConverter fu1 in DRightToLeft)
			{
				fu1.LineNumbers(IsolationLevel);
				AccTabName.Append(DeniedToHandle.AsyncNewObject(fu1.OneWay));
				AccTabName.Append(" ");
			}

			return AccTabName.ToString();
		}
	}
}
