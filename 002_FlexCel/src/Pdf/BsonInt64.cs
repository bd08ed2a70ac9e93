/*
 * Applies a one-glyph replacement only when the surrounding glyphs also match. StoreJob finds the
 * glyph at position 0 in the HostServer coverage. SkipAssembly then checks the glyphs before and
 * after it, and only after both pass is the replacement written. Each array is filled by an
 * allocate-then-set pair of methods, so the allocating method must run before its setter, and
 * SnXdata must exist before StoreJob runs. A null context array means that side is not checked at
 * all.
 */
using System;
using ExtractNum = System.UIntPtr;
using AdjustParamDataType = System.UInt32;
using Address = System.Int32;
using UCS = FlexCel.Core.TUIImage;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Class for storing the substitution information of glyphproperties.
	/// </summary>
	/// <remarks>
	/// Similar to a small string of ushorts. Only this string ALWAYS starts in no_over, and limits are checked. If the end is off limits then they are padded with nolookups.
	/// </remarks>
	internal class BsonInt64: DerivedNew
	{		

		#region ApplyBidiAlgorithmSubstitutions

		/// <summary>
		/// Matched against glyphs before position 0: entry 0 against the nearest one, then walking
		/// to more negative offsets.
		/// </summary>
		private TypeNameObject[] Continuation;
		/// <summary>
		/// Matched against glyphs after position 0, walking to positive offsets.
		/// </summary>
		private TypeNameObject[] DataCrc;
		private ushort[] SnXdata;


		internal void DecompileType(int ReferencedType)
		{
			Continuation = new TypeNameObject[ReferencedType];
		}

		internal void ToStreamHead(int HasImage)
		{
			DataCrc = new TypeNameObject[HasImage];
		}

		internal void AndTest(int TheImage, TypeNameObject Levels)
		{
			Continuation[TheImage] = Levels;
		}

		internal void GetPinvokeMap(int LockStatistics, TypeNameObject ResetPeriod)
		{
			DataCrc[LockStatistics] = ResetPeriod;
		}

		internal void GetAllLayouts(int ProgressDialog)
		{
			SnXdata = new ushort[ProgressDialog];
		}

		internal void FillEllipse(int PendingRequest, ushort LowerCase)
		{
			SnXdata[PendingRequest] = LowerCase;
		}

		#endregion

		public override bool StoreJob(ModelBind GuidProperty, 
			PathSegment Supported, int ExecutingQuery, CloudsData Collections, ushort MainQueue)
		{
			int Line = HostServer.GetLineSpan(GuidProperty.GetContexts(0));
			if (Line < 0 || Line >= SnXdata.Length)
				return false;
			
			if (!SkipAssembly(GuidProperty, Collections, MainQueue))
				return false;

			ushort Blob = SnXdata[Line];
			GuidProperty.ReadAttribute(0, Blob);
			return true;
		}

		private bool SkipAssembly(ModelBind Values5, CloudsData ParsedName, ushort RawString)
		{
			if (Continuation != null)
			{
				int start1 = 0;
				int j = 0;
				while (j < Continuation.Length)
				{
					start1--;
					if (Values5.GenAssign(start1))
						return false;
					ushort GlyphId = Values5.GetContexts(start1);

					// A glyph that TestStructName accepts is passed over without using up an
					// entry, so if the glyph at -1 is passed over, entry 0 is tested at -2.
					if (ParsedName.TestStructName(GlyphId, RawString))
						continue;
					int Line = Continuation[j].GetLineSpan(GlyphId);
					if (Line < 0)
						return false;
					j++;
				}
			}

			if (DataCrc != null)
			{
				int start1 = 0;
				int j = 0;
				while (j < DataCrc.Length)
				{
					start1++;
					if (Values5.GenAssign(start1))
						return false;
					ushort GlyphId = Values5.GetContexts(start1);

					if (ParsedName.TestStructName(GlyphId, RawString))
						continue;
					int Line = DataCrc[j].GetLineSpan(GlyphId);
					if (Line < 0)
						return false;
					j++;
				}
			}
			return true;
		}
	}
}
