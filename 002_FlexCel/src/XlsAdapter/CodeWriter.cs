/*
 * Holds a header-and-footer object, two flags, four doubles, two optional objects and a selector,
 * and writes them to a MongoUtils sink. AddTags writes every item in a fixed order. SetExpandedSql
 * adds up the sizes of the same items. IsAjaxRequest copies the settings for use with another
 * CoreTick. AddLocal fills in defaults that the write path relies on.
 */
using FlexCel.Core;
using System;

namespace FlexCel.XlsAdapter
{
	internal class CodeWriter
	{
		public THeaderAndFooter NameConfigName;
		public bool EmailPlatform;

		public bool CodeManage;
		public double Normals;
		public double FakeDnsDefault;
		public double FakeHost;
		public double RWithMeta;
		public TimerData FilterMethod;
		public SchemaItem VerbatimBit;
		public SomeController LineMiddle;

		/// <summary>
		/// All four doubles start at -1 and LineMiddle starts at Ckfinite. AddTags skips writing
		/// LineMiddle while it still holds that value.
		/// </summary>
		public CodeWriter()
		{
		    Normals = -1;
            FakeDnsDefault = -1;
		    FakeHost = -1;
		    RWithMeta = -1;
			LineMiddle = SomeController.Ckfinite;
			NameConfigName = new THeaderAndFooter();
			NameConfigName.ScaleWithDoc = true;
            VerbatimBit = new SchemaItem();
        }

		internal CodeWriter IsAjaxRequest(CoreTick TBox)
		{
			// MemberwiseClone is shallow, so NameConfigName stays shared with the source object.
			// Only FilterMethod and VerbatimBit are replaced, by whatever TestReplace returns for
			// TBox.
			CodeWriter tempThis = (CodeWriter)MemberwiseClone();
            tempThis.FilterMethod = (TimerData)LogOnModel.TestReplace(FilterMethod, TBox);
            tempThis.VerbatimBit = (SchemaItem)LogOnModel.TestReplace(VerbatimBit, TBox);
			return tempThis;
		}

		internal void AddTags(MongoUtils WebAdaptorID, CV_PMFR32_NVMA Cell, Guid Obj)
		{
			// This write order is the layout. SetExpandedSql must add sizes for the same items, so
			// change both methods together.
			EnumerableShim.AddToLog(WebAdaptorID, NameStyle.Extern, NameConfigName.DefaultHeader);
			EnumerableShim.AddToLog(WebAdaptorID, NameStyle.T2CommitPos, NameConfigName.DefaultFooter);
			FubuMode.WaitForTimer(WebAdaptorID, EmailPlatform);

			Topics.TryGetElement(WebAdaptorID, CodeManage);
			TypePattern.LookupMethod(WebAdaptorID, Normals);
			TExtraShapeOptionsRecord.ApplyWith(WebAdaptorID, FakeDnsDefault);
			QueryConstants.BuildOrQuery(WebAdaptorID, FakeHost);
			OperationItem.GenAssignLocal(WebAdaptorID, RWithMeta);

			// A null object is skipped here and counts 0 in SetExpandedSql, which keeps the
			// computed size and the output in step.
			if (FilterMethod != null )FilterMethod.ScrollDown(WebAdaptorID, Cell, 0);
			if (VerbatimBit != null) VerbatimBit.ScrollDown(WebAdaptorID, Cell, 0);

			if (LineMiddle != SomeController.Ckfinite) ColorJob.GoToNextNode(WebAdaptorID, LineMiddle);
			BsonSymbol.ExprsTypes(WebAdaptorID, Obj, NameConfigName);
		}

		internal int SetExpandedSql()
		{
			// The terms follow AddTags one for one. The two OnScopeChanged calls stand where
			// AddTags writes the two bools.
			return EnumerableShim.TestMix(NameConfigName.DefaultHeader) + EnumerableShim.TestMix(NameConfigName.DefaultFooter) +
				Unbound.OnScopeChanged() + Unbound.OnScopeChanged() +
				TheLoadMethod.DoEmit(Normals) + TheLoadMethod.DoEmit(FakeDnsDefault) + TheLoadMethod.DoEmit(FakeHost) + TheLoadMethod.DoEmit(RWithMeta) +
				(FilterMethod != null ? FilterMethod.ChannelGetter() : 0) + (VerbatimBit == null ? 0 : VerbatimBit.ChannelGetter()) +
				ColorJob.LoadNameIndex(LineMiddle) + BsonSymbol.RepeatTest1(NameConfigName);
		}

		internal void AddLocal(bool LayoutName)
		{
			if (VerbatimBit == null) VerbatimBit = new SchemaItem();
			
			// A LineMiddle already moved away from Ckfinite is kept. SyncDown is supplied only
			// when LayoutName is true and no value has been chosen yet.
			if (LayoutName && LineMiddle == SomeController.Ckfinite) LineMiddle = SomeController.SyncDown;
		}
	}
}
