/*
 * Holds a width and height as two unsigned 32-bit values, filled from a THeaderOrFooterAnchor and
 * handed back as one by ToParseable. IsNextToMargin writes them as 8 bytes, width at offset 0 and
 * height at offset 4, and MultiplyMethod reads them back from those same offsets, so the two must
 * keep that layout in step.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region DropData
	internal class DropData: SentinelType
	{
		internal DropData(PosterizeData data, ImageWriter OfficeDomains, MinimalCorlib ProjectType, WhenAnyMixin MessageTH)
			: base (data, OfficeDomains, ProjectType, MessageTH)
		{

		}

		/// <summary>
		/// Builds the record from an anchor, then sets DiskName to Baseline.
		/// </summary>
		internal DropData(THeaderOrFooterAnchor newValue, PosterizeData data, ImageWriter OfficeDomains, MinimalCorlib ProjectType, WhenAnyMixin MessageTH): base (data, OfficeDomains, ProjectType, MessageTH)
		{
			MinSpin = (uint)newValue.Width;
			MethodFilters = (uint)newValue.Height;
			DiskName = Baseline;
		}

		uint MinSpin;
		uint MethodFilters;
		internal THeaderOrFooterAnchor ToParseable()
		{
			return new THeaderOrFooterAnchor(MinSpin, MethodFilters);
		}

		/// <summary>
		/// Clones through the base class, then calls HasValidClaims on the copy and points its
		/// MarkMap at the copy rather than at this record.
		/// </summary>
		protected override GroupMatcher RegisterAsync(int IntersectCommand, int RealTopping, MinimalCorlib ToStringGenerator, ImageWriter AppDataIds, SampleDialog ExceptionId)
		{
			DropData newVal = (DropData)base.RegisterAsync(IntersectCommand, RealTopping, ToStringGenerator, AppDataIds, ExceptionId);
			newVal.HasValidClaims();
			((UsageVector)newVal.MarkMap).OpAssociations = newVal;			
			return newVal;
		}

		internal void SimulateEvents(THeaderOrFooterAnchor LuisActionType)
		{
			MinSpin = (uint)LuisActionType.Width;
			MethodFilters = (uint)LuisActionType.Height;			
		}

		internal override byte[] IsNextToMargin(QueryScript CartIdReprompt)
		{
			byte[] Result = new byte[8];

			TableHeap.WriteFatHeader(Result, 0, MinSpin);
			TableHeap.WriteFatHeader(Result, 4, MethodFilters);			
			return Result;
		}

		/// <summary>
		/// Any object that is not a DropData sorts first with -1. Otherwise the base comparison
		/// decides first, then the width, then the height.
		/// </summary>
		internal override int HttpUrl(GroupMatcher IsSinger)
		{
			DropData obj = IsSinger as DropData;
			if (obj == null)
			{
				return -1;
			}

			int Compare = base.HttpUrl(IsSinger);
			if (Compare != 0) return Compare;

			Compare = this.MinSpin.CompareTo(obj.MinSpin);
			if (Compare != 0) return Compare;
		
			Compare = this.MethodFilters.CompareTo(obj.MethodFilters);
			if (Compare != 0) return Compare;

			return 0;
		}

		internal override void MultiplyMethod(byte[] DataToImport)
		{
			int Total = (int)DataToImport.Length;

			ValueFor(ref MinSpin, DataToImport, 0, uint.MaxValue, Total);
			ValueFor(ref MethodFilters, DataToImport, 4, uint.MaxValue, Total);			
		}
	}
	#endregion
}
