using System;
using System.Collections.Generic;

#if (WPF)
using LiteralNoVar = System.Windows.Media.Color;
using PathMain = System.Windows.Media.Imaging.BitmapSource;
using FlexCel.Pdf;
using TransferQueue = System.Windows.Shapes.Path;
using ControlledState = System.Windows.Shapes.Rectangle;
using ImageMax = System.Windows.Controls.Image;
#elif(COMPACTFRAMEWORK)
using LiteralNoVar = System.Drawing.Color;
using PathMain = FlexCel.Core.FlxBitmapCf;
using TransferQueue = System.Drawing.Drawing2D.GraphicsPath;
using ControlledState = System.Drawing.Rectangle;
#else
using LiteralNoVar = System.Drawing.Color;
using PathMain = System.Drawing.Bitmap;
using TransferQueue = System.Drawing.Drawing2D.GraphicsPath;
using ControlledState = System.Drawing.Rectangle;
#endif


namespace FlexCel.XlsAdapter
{
	internal class NLogApiMerger<T> : TypedValue where T:FileFormat
	{
		protected bool Prompt;
		private List<T> MinRevision;

		internal NLogApiMerger()
		{
			Prompt = true;
			MinRevision = new List<T>();
		}

		internal void SetSingle(T CommitCalled)
		{
			MinRevision.Add(CommitCalled);
			IdentityTest1(CommitCalled, Asserted - 1);

			if (Prompt) Prompt = false;
		}

		internal void AsInLastLine(int Heading, T ListDatabases)
		{
			MinRevision.Insert(Heading, ListDatabases);
			IdentityTest1(ListDatabases, Heading);
		}

		protected void GetParameter(T SampleSize, int Errors)
		{			
			if (MinRevision[Errors] != null) NameEquals(MinRevision[Errors], Errors);
			MinRevision[Errors] = SampleSize;
			Prompt = false;
			if (SampleSize != null) IdentityTest1(SampleSize, Errors);
		}

		internal T this[int OwnerName] 
		{
			get 
			{
				return MinRevision[OwnerName];
			}
			set 
			{
				GetParameter(value, OwnerName);
			}
		}

		internal virtual void GetCommitPoint(int IsCount)
		{
			NameEquals(MinRevision[IsCount], IsCount);
			MinRevision.RemoveAt(IsCount);
		}

		internal virtual void IdentityTest1(T NewItems, int IsListening)
		{
		}

		internal virtual void NameEquals(T MinVersion, int Friends)
		{
		}

		internal int Asserted
		{ get {return MinRevision.Count;}}

		public virtual void WriteBody()
		{
			for (int i = Asserted - 1; i >= 0; i--) NameEquals(MinRevision[i], i);
			MinRevision.Clear();
		}

		internal virtual void CaptureCookies()
		{
			MinRevision.Sort();
			Prompt = true;
		}

		internal void SerializeType()
		{
			if (!Prompt)
				CaptureCookies();
		}

		internal bool ItemEqual2(T AccessorSecond, ref int SelectColumns)
		{
			if (!Prompt)
				CaptureCookies();

			SelectColumns = MinRevision.BinarySearch(0, MinRevision.Count, AccessorSecond, null);
			bool ret = SelectColumns >= 0;
			if (SelectColumns < 0) SelectColumns = ~SelectColumns;
			return ret;
		}


		protected virtual T IsNotDynamic(T InternalName, JsonPosition SASToken)
		{
			return (T)FileFormat.GetTheType(InternalName, SASToken);
		}

		//Appends copies of the records in another list.
		internal virtual void CreateTypeList(NLogApiMerger<T> WarningsCount, JsonPosition ExtentWidth)
		{
			if (WarningsCount != null && WarningsCount.MinRevision == MinRevision) Shortie.GetSearchPath(XlsErr.ErrInternal);

			if (WarningsCount != null)
			{
				MinRevision.Capacity += WarningsCount.Asserted;
				Prompt = false;
				for (int i = 0; i < WarningsCount.Asserted; i++)
				{
					T f = IsNotDynamic(WarningsCount[i], ExtentWidth);
					MinRevision.Add(f);
					IdentityTest1(f, Asserted - 1);
				}
			}
		}

		internal virtual long ForToken
		{
			get 
			{
				int base7 = 0;
				for (int k = Asserted - 1; k >= 0; k--)
				{
					T m = MinRevision[k];
					if (m != null) base7 += m.StatusMessage7();
				}
				return base7; 
			}
		}

		internal virtual long TextBackground
		{
			get 
			{
				int s = 0;
				for (int i = Asserted - 1; i >= 0; i--)
				{
					T t = MinRevision[i];
					if (t != null) s += t.TestInt64();
				}
				return s; 
			}
		}

		public virtual void InsertExamples(GetResult Value3, ReadProcessor WhereKeyword, int RootVisual)
		{
			for (int i = MinRevision.Count, k = 0; k < i; k++)
			{
				T test = MinRevision[k];
				if (test != null) test.ReadFields(Value3, WhereKeyword, RootVisual);
			}
		}

		public virtual void SaveMessage(XTextWrapper NestedDocument, int Unacknowledged, BuilderKey IsFamily)
		{
			for (int i = MinRevision.Count, k = 0; k < i; k++)
			{
				T test = MinRevision[k];
				if (test != null) test.GetInstance(NestedDocument, Unacknowledged, IsFamily);
			}
		}
	}
}
