/*
 * Builds the structure element for one sheet, plus the TR and Table elements under it when a
 * TreeHelper was created. Item ranges arrive as ConfigLog records through Querystring, and cell
 * ranges arrive through CreateComboBox. TestSelect then lets the TreeHelper write its rows and
 * tables and writes the sheet element. The sheet element's kids are the table numbers followed by
 * every recorded range, so all ranges must be added before TestSelect runs. The role name follows
 * the TSheetType.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Pdf
{
	internal class ErrorUtilities
	{
		public readonly int ButtonAuto;
		private readonly TreeHelper CacheDownload;
		private readonly TSheetType ConsoleEvents;

		public List<ConfigLog> Install = [];

		internal ErrorUtilities(int KeyVals, int CacheErrors, int ConsumerId, int UnderTest, int DelayStatus, bool Recovering, TSheetType RuleType)
		{
			ButtonAuto = KeyVals;
			ConsoleEvents = RuleType;
			// A CacheErrors of zero or less leaves CacheDownload null; Reverse reports this, and
			// WriteAclRoles must not be called in that case.
			if (CacheErrors > 0) CacheDownload = new(CacheErrors, ConsumerId, UnderTest, DelayStatus, Recovering);
		}

		internal void Querystring(ConfigLog LocalInfo)
		{
			Install.Add(LocalInfo);
		}

		internal void TestSelect(int Mapped, IPdfTagger FullNames)
		{
			if (CacheDownload != null)
			{
				CacheDownload.ReadEvent(ButtonAuto, FullNames);
			}
			FullNames.AddStructTag(this.ButtonAuto, Mapped, this.CollectNodes(), this.ReadXmlDoc(), null);
		}

		private string ReadXmlDoc()
		{
			switch (ConsoleEvents)
			{
				case TSheetType.Chart:
					return "Chartsheet";
				case TSheetType.Dialog:
					return "Dialogsheet";
				case TSheetType.Macro:
					return "Macrosheet";
				case TSheetType.Other:
				default:
					return "Worksheet";
			}
		}

		private IEnumerable<int> CollectNodes()
		{
			if (CacheDownload != null)
			{
				for (int I = 0; I < CacheDownload.TryHarder; I++) yield return CacheDownload.LoadedState + I;
			}

			for (int LurdCount = 0; LurdCount < Install.Count; LurdCount++)
			{
				for (int WakeRetVal = 0; WakeRetVal < Install[LurdCount].Retargetable; WakeRetVal++)
				{
					yield return Install[LurdCount].OctalInteger + WakeRetVal;
				}
			}
		}

		internal int WriteAclRoles()
		{
			return CacheDownload.DefaultPort;
		}

		internal void CreateComboBox(int ValueOne, int Issuer, int SubFlowMode)
		{
			// A row with no cells adds nothing.
			if (SubFlowMode == 0 || CacheDownload == null)
			{
				return;
			}
			CacheDownload.InsertClient(ValueOne, Issuer, SubFlowMode);
		}

		public bool Reverse
		{
			get { return CacheDownload != null; }
		}
	}
}
