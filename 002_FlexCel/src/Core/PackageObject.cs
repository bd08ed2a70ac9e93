/*
 * Holds the properties read for a drawing object and copies them, together with those of its
 * TBaseImageProperties base, onto a TObjectProperties in GetNewOffset.
 */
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

		/// <summary>
		/// The autoFill, autoLine and autoPict flags of the form control's properties (true when missing).
		/// </summary>
		internal bool j98bee10347e645e4b8a3b3f6e50c3934;
		internal bool f2d8dd9c18d6d4325b1eb8af8e1905d4d;
		internal bool ab91e0306c9e346ff874fdbc73f7b99b5;

		public PackageObject()
		{
		}

		public TClientAnchor ResetAllData;


		/// <summary>
		/// Overwrites the target's settings with these. The flags and the inherited DefaultSize,
		/// Print, Disabled and Macro are always copied; the rest only under the checks below.
		/// </summary>
		internal void GetNewOffset(TObjectProperties properties)
		{
			properties.FirstString = this.Capture;
			// An image is set only when ModuleId holds bytes, wrapped as an uncompressed blip;
			// otherwise the target's image stays as it was.
			if (ModuleId != null)
			{
				properties.AllVersions = new TBlipFill(0, false, new TBlip(TBlipCompression.None, ModuleId, null, SearchRaw), null, null);
			}
			properties.Lock = PftEvenOdd;
			properties.DefaultSize = DefaultSize;
			properties.Print = Print;
			properties.Disabled = Disabled;
			properties.StackSize = j98bee10347e645e4b8a3b3f6e50c3934;
			properties.EvenOdd = f2d8dd9c18d6d4325b1eb8af8e1905d4d;
			properties.DeferLayout = ab91e0306c9e346ff874fdbc73f7b99b5;
			properties.Macro = Macro;
			properties.AltText = NsKey;
			properties.FLinkedFmla = DeviceName;
			if (properties.RetryContent != null)
				properties.RetryContent.AbnormalChild = FakeHost;

			// The anchor is replaced only when both objects have one, so a target whose anchor is
			// null keeps it null.
			if (this.ResetAllData != null && properties.Anchor != null)
				properties.Anchor = ResetAllData;

		}
	}
}
