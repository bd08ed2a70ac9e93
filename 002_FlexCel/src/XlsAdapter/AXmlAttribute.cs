/*
 * Keeps an ordered list of DelayedOption entries and a Guid-keyed index over the same objects, so
 * entries can be walked in insertion order or found by id. FindApp appends a new entry and indexes
 * it under its ValueInt. AddMethodLists and RenameFolder forward to every entry in list order, and
 * RenameFolder sums the results.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class AXmlAttribute
	{
		public AXmlAttribute CreatePlugin()
		{
			return new AXmlAttribute();
		}
	}
	internal class AzureAD
	{
		private readonly System.Collections.Generic.List<DelayedOption> FilterMethod;
		private readonly System.Collections.Generic.Dictionary<System.Guid, DelayedOption> DrawingSurface;

		internal AzureAD()
		{
			FilterMethod = new System.Collections.Generic.List<DelayedOption>();
			DrawingSurface = new System.Collections.Generic.Dictionary<System.Guid, DelayedOption>();
		}

		internal AzureAD MapField(TConditionalFormatList SecurePassword)
		{
			AzureAD Copy = new AzureAD();
			for (int i = 0; i < FilterMethod.Count; i++)
			{
				Copy.FilterMethod.Add(FilterMethod[i].ParseBool(SecurePassword));
				// The index is rebuilt from the copied entries rather than copied, so lookups on
				// Copy return Copy's own entries, not this instance's.
				Copy.DrawingSurface[FilterMethod[i].DeleteRequest.ValueInt] = Copy.FilterMethod[i];
			}

			return Copy;
		}

		internal void AddMethodLists(OemSymbol DatetimeV2, LogEnabler Throttle, TXlsCellRange ActiveElements)
		{
			for (int i = 0; i < FilterMethod.Count; i ++) FilterMethod[i].MixedGeneric(DatetimeV2, Throttle, ActiveElements);
		}

		internal long RenameFolder(TXlsCellRange ForeachToken)
		{
			int ret = 0;

			for (int i = 0; i < FilterMethod.Count; i++) ret += FilterMethod[i].IsValidLambda(ForeachToken);

			return ret;
		}


		internal bool BeginInvoke(Guid CurrentChar, out DelayedOption SmtpUserName)
		{
			return DrawingSurface.TryGetValue(CurrentChar, out SmtpUserName);
		}

		internal DelayedOption FindApp(TXFExtensionInfo ConceptId)
		{
			DelayedOption New = new DelayedOption(ConceptId);
			FilterMethod.Add(New);
			DrawingSurface[ConceptId.ValueInt] = New;
			return New;
		}
	}
}
