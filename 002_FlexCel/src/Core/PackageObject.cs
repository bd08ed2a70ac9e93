using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class PackageObject : TBaseImageProperties
	{
		internal byte[] ModuleId;
		internal string Ensures;
		internal string SearchRaw;
		internal string NsKey;
		internal string SpanMap;
		internal string FakeHost;
		internal bool PftEvenOdd;
		internal bool Latest;
		internal bool Phonenumber;
		internal bool Capture;
		public string DeviceName;

		public PackageObject()
		{
		}

		public TClientAnchor ResetAllData;


		internal void GetNewOffset(TObjectProperties properties)
		{
			properties.FirstString = this.Capture;
			// With no ModuleId the existing AllVersions value is left as it was.
			if (ModuleId != null)
			{
				properties.AllVersions = new TBlipFill(0, false, new TBlip(TBlipCompression.None, ModuleId, null, SearchRaw), null, null);
			}
			properties.Lock = PftEvenOdd;
			properties.DefaultSize = DefaultSize;
			properties.Print = Print;
			properties.Disabled = Disabled;
			properties.StackSize = StackSize;
			properties.EvenOdd = EvenOdd;
			properties.DeferLayout = DeferLayout;
			properties.Macro = Macro;
			properties.AltText = NsKey;
			properties.FLinkedFmla = DeviceName;
			// FakeHost is applied only when RetryContent already exists; nothing is created here.
			if (properties.RetryContent != null)
				properties.RetryContent.AbnormalChild = FakeHost;

			// The anchor is replaced only when both a read anchor and an existing one are present,
			// so a null anchor is never assigned to a shape that lacks one.
			if (this.ResetAllData != null && properties.Anchor != null)
				properties.Anchor = ResetAllData;

		}
	}
}
