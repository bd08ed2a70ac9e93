/*
 * Holds formulas in a list plus a lazily filled index by JoinVariable, which PushBlock updates
 * before each lookup. Location stores a number that links it to a StaticContent item, and resolves
 * it when copied, loaded and written.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region parent model
	internal class TypeParameters
	{
		private ParentModel<TimeZoneUtil> Formulas;
		Dictionary<int, TimeZoneUtil> FormulasByKey;
		private object IndexLock = new object();

		internal TypeParameters()
		{
			Formulas = new ParentModel<TimeZoneUtil>();
		}

		internal void AppendChange(TimeZoneUtil cur)
		{
			Formulas.HandleKey(cur);
		}

		internal void AsMapKeys(JValue Creator)
		{
			for (int i = 0; i < Formulas.CurrentResult; i++)
			{
				Formulas[i].CchBuffer.OnPostScavenge(Creator);
			}
		}

		/// <summary>
		/// Count of list entries already copied into FormulasByKey; PushBlock indexes only entries
		/// from here to the end.
		/// </summary>
		int _numOfFormulas = 0;
		internal void GetTextArea(Statistics stats)
		{
			for (int i = 0; i < Formulas.CurrentResult; i++)
			{
				Formulas[i].CchBuffer.FromSource(stats);
			}
		}

		public int Interceptor
		{
			get
			{
				return Formulas.CurrentResult;
			}
		}

#region access for Formulas
		internal void BoxArg(TXlsCellRange range, int Flush, int Count, JValue Creator, bool TypeUnderTest)
		{
			Formulas.AutoMapClass(range, Flush, Count, Creator, TypeUnderTest);
		}

		internal void LoadDefault(TXlsCellRange range, int SearchOption, int Count, JValue Creator)
		{
			Formulas.SelectItem(range, SearchOption, Count, Creator);
		}

		internal TimeZoneUtil this[int i]
		{
			get { return Formulas[i]; }
		}
		internal void TestContrast(TimeZoneUtil cur)
		{
			if (cur == null) return;
			Formulas.GetLCID(cur);

			if (FormulasByKey != null) FormulasByKey.Remove(cur.JoinVariable);
			if (_numOfFormulas > 0) _numOfFormulas--;
		}

		internal TimeZoneUtil PushBlock(int key)
		{
			lock (IndexLock)
			{
				if (FormulasByKey == null) FormulasByKey = new Dictionary<int, TimeZoneUtil>();
				// Walking backwards, an earlier entry overwrites a later one with the same key.
				// With 5 formulas and 3 indexed, entries 4 then 3 are added.
				for (int i = Formulas.CurrentResult - 1; i >= _numOfFormulas; i--)
				{
					FormulasByKey[Formulas[i].JoinVariable] = Formulas[i];
				}
				_numOfFormulas = Formulas.CurrentResult;
			}

			TimeZoneUtil result;
			// The lookup runs outside the lock; a missing key returns null.
			if (FormulasByKey.TryGetValue(key, out result)) return result;
			return null;
		}
#endregion
	}
	#endregion

	#region Chart RealDelegate

	internal class Location: MixinsFixture
	{
		private StaticContent Content;

		public Location(ChunkedCons Writer, JsonFormatter VersionMajor, GuidConverter IsFilled, TileData Rotate180)
			:base(Writer, VersionMajor, IsFilled, Rotate180)
		{
		}

		internal long JoinExpression
		{
			// JoinExpression and NumberOfFiles are stored in IsConstant through TwistData at
			// offsets 0 and 4.
			get { return TwistData.CreateSocket(IsConstant, 0); }
			set { TwistData.NewObj(IsConstant, 0, value); }
		}

		internal long NumberOfFiles
		{
			get { return TwistData.CreateSocket(IsConstant, 4); }
			set { TwistData.NewObj(IsConstant, 4, value); }
		}
		protected override Notification OnPostHalt(int NativeOffset, int WriteClass, GuidConverter IsActive, JsonFormatter Verbose, JValue Target)
		{
			Location r = (Location)base.OnPostHalt(NativeOffset, WriteClass, IsActive, Verbose, Target);
			if (Content != null)
			{
				// The copy gets the content resolved for the target session and stores its
				// UpdateMillis, or 0 when none applies, as the saved link.
				r.Content = (StaticContent)Content.HasValidClaims(Target.SessionType);
				if (r.Content != null)
					r.NumberOfFiles = r.Content.UpdateMillis;
				else
					r.NumberOfFiles = 0;
			}
			r.JoinExpression = ShowWrites.Initializing.ToObservable();
			return r;
		}


		internal override bool TestOrNoArgs(StaticContent arr)
		{
			if (Content == arr)
			{
				Content = null;
				NumberOfFiles = 0;
			}

			// Drops the content only when it is arr, then reports whether the record now has none.
			return Content == null;
		}

		internal override void IsShiftPressed()
		{
			if (ShowWrites != null)
				ShowWrites.Initializing.TestOperator(JoinExpression);

			int a = -1;
			// Resolves the saved number to an item in AsyncBody; an unknown number leaves Content
			// null.
			if (ShowWrites.AsyncBody.TryGetElement(NumberOfFiles, ref a))
			{
				Content = ShowWrites.AsyncBody[a];
			}
			else
			{
				Content = null;
			}
		}

		internal override void WriteOperand(int AfmImage, int Attribute, JValue EncodeTypes)
		{
			// Nothing is written unless the content is valid for the target session.
			if (Content != null && Content.HasValidClaims(EncodeTypes.SessionType) != null)
			{
				ShowWrites.Initializing.MessageFactory.BuildRegex(Notification.AsUInt32(this, AfmImage, Attribute, ShowWrites, StartMode, EncodeTypes));
			}
		}
	}
	#endregion
}
