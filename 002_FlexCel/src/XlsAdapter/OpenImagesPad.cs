/*
 * A token that holds a fixed string. It reports a String cell type with error code 255, and its
 * value is 1 for a non-empty string and 0 otherwise. The XML and binary writers throw ErrInternal
 * rather than writing anything.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal sealed class OpenImagesPad: JsonTextWriter
	{
		internal override int FauxResultPath
		{
			get { return 516; }
		}

		internal override byte CreateSocket()
		{
			return 4;
		}

		private readonly string ConfigNoSystem;

		internal OpenImagesPad(string Synthesized)
		{
			ConfigNoSystem = Synthesized;
		}

		internal override object CreateEmpty(GroupByInfo IntValue, ref MyService InputProperty)
		{
			return ConfigNoSystem;
		}

		internal override double YieldChars(out TCellType AsRegex, out TFlxFormulaErrorValue RotateZoom)
		{
			AsRegex = TCellType.String;
			RotateZoom = (TFlxFormulaErrorValue) 255;
			return string.IsNullOrEmpty(ConfigNoSystem)? 0 : 1;
		}

		internal override void GetMappers(AXmlObject FindCoffeeShop, int ElementMethod, VimUtil Participants, CacheResolver AThing)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

		internal override void ReadDigit(PragmaCmd IsStartTag, OutlineData IsDefaultPort, int Copyright)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}
	}
}
