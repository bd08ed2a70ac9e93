using System;
using FlexCel.Core;

#if (MONOTOUCH)
using Color = MonoTouch.UIKit.UIColor;
using Font = MonoTouch.UIKit.UIFont;
using Image = MonoTouch.UIKit.UIImage;
#endif

namespace FlexCel.Report
{
	#region ToolBoxWidget

	internal class ToolBoxWidget: ContinueKind
	{
		private TypeContainer[] Ckfinite;

		internal ToolBoxWidget(string iD, TOneCellValue query, TypeContainer[] ifsTokens)
			: base(iD, TValueType.IFS, -1)
		{
			Ckfinite = ifsTokens;
		}


		internal static ToolBoxWidget ProcessItems(ExcelFile aSub, AnnualCalendar attributesMap, int serviceName, ExpandoAddress plugin, FlexCelReport messageHelper, TOneCellValue DataError, TRichString eBayTimeFormat, TRichString stackTemplate)
		{
			System.Collections.Generic.List<TRichString> parameters = new System.Collections.Generic.List<TRichString>();

			TableCommand.WrapException(eBayTimeFormat, stackTemplate, parameters);
			if (parameters.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, eBayTimeFormat.ToString());
			if (parameters.Count % 2 != 0) FlxMessages.ThrowException(FlxErr.ErrArgsMustBeEven, eBayTimeFormat.ToString());

			TypeContainer[] body = new TypeContainer[parameters.Count / 2];
			for (int i = 0; i < body.Length; i++)
			{
				body[i].MaxLocal = parameters[i * 2].ToString();
				body[i].ColumnIndex = new ImageReader(parameters[i * 2].ToString(), aSub, plugin, messageHelper, attributesMap);
				int pos = serviceName;
				body[i].LocalMarkC = TableCommand.PerformUp(TableCommand.InsertAsRight(aSub, parameters[i * 2 + 1], ref pos), aSub, attributesMap, pos, plugin, messageHelper);
			}

			return new ToolBoxWidget(eBayTimeFormat.ToString(), DataError, body);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && Ckfinite != null)
				{
					for (int i = 0; i < Ckfinite.Length; i++)
					{
						if (Ckfinite[i].LocalMarkC != null) Ckfinite[i].LocalMarkC.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected override void EnumEvents(int thecb, int skew, int last, int messageBytes, XmlPIMapping settings)
		{
			base.EnumEvents(thecb, skew, last, messageBytes, settings);
			TOneCellValue node = ArrayBoolean(thecb, skew, last, messageBytes, settings.XamlNamespace, settings.EsConnection);
			if (node == null)
			{
				settings.Entries = TFlxFormulaErrorValue.ErrNA;
				return;
			}

			node.ReadCallback(thecb, skew, last, messageBytes, settings);
		}

		internal override TOneCellValue ArrayBoolean(int gL, int element1, int contKind, int includeDependencies, ImportsClause port, int log)
		{
			for (int i = 0; i < Ckfinite.Length; i++)
			{
				if (Ckfinite[i].ColumnIndex.ThenHasSingle(gL, element1, contKind, includeDependencies, port, log))
				{
					if (port != null) port.GetErrors(Ckfinite[i].MaxLocal, true);
					return Ckfinite[i].LocalMarkC;
				}
			}

			return null;
		}
	}
	#endregion
}
