/*
 * Implements the CONVERT worksheet function: Evaluate reads a number and two unit strings, then
 * ConvertUnits strips any metric prefix from each unit and looks up the rest in category tables.
 * Each table gives a unit's size in that table's base unit, so a linear result is number times
 * source factor over target factor; temperature also applies an offset. The first table that knows
 * the source unit fixes the category. A target outside that category, or a source found in no
 * table, yields #N/A. Unit names are matched case-sensitively.
 */
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    public class ConvertImpl : TUserDefinedFunction
	{
        public ConvertImpl() : base("CONVERT"){}

		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
            TFlxFormulaErrorValue fe;
            // Three arguments are expected through CheckParameters; each failed check or read
            // returns its error value as the function's result.
            if (!CheckParameters(parameters, 3, out fe)) return fe;

            double Number;
            if (!TryGetDouble(arguments.Xls, parameters[0], out Number, out fe)) return fe;

            string FromUnitS;
            if (!TryGetString(arguments.Xls, parameters[1], out FromUnitS, out fe)) return fe;

            string ToUnitS;
            if (!TryGetString(arguments.Xls, parameters[2], out ToUnitS, out fe)) return fe;

            return ConvertUnits(Number, FromUnitS, ToUnitS);          
        }

		private object ConvertUnits(double Number, string FromUnitS, string ToUnitS)
		{
            // Prefixes are stripped first so the tables only hold base units. The source prefix
            // multiplies the number and the target prefix divides it: 1 "km" to "m" gives 1*1000/1
            // = 1000. A target prefix scales the offset of a temperature too: 0 C is 273150 mK.
            FromUnitS = RemovePrefix(FromUnitS, ref Number, true);
            // Starts at 1 so that a target with no prefix leaves Number unchanged; the value is
            // kept to scale temperature offsets further down.
            double ToPrefix = 1;
            ToUnitS = RemovePrefix(ToUnitS, ref ToPrefix, true);
            Number /= ToPrefix;
 
 
			double FromBase;
            double ToBase;
			// Tables are tried in a fixed order; the first that accepts the source unit decides
			// the category, and the target must come from that same table. Example: 1 "mi" to "ft"
			// gives 1 * 1609.344 / 0.3048 = 5280.
			if (GetMass(FromUnitS, out FromBase))
			{
				if (!GetMass(ToUnitS, out ToBase)) return TFlxFormulaErrorValue.ErrNA;
				return Number * FromBase / ToBase;
			}

			if (GetDistance(FromUnitS, out FromBase))
			{
				if (!GetDistance(ToUnitS, out ToBase)) return TFlxFormulaErrorValue.ErrNA;
				return Number * FromBase / ToBase;
			}

			if (GetTime(FromUnitS, out FromBase))
			{
				if (!GetTime(ToUnitS, out ToBase)) return TFlxFormulaErrorValue.ErrNA;
				return Number * FromBase / ToBase;
			}

			if (GetPressure(FromUnitS, out FromBase))
			{
				if (!GetPressure(ToUnitS, out ToBase)) return TFlxFormulaErrorValue.ErrNA;
				return Number * FromBase / ToBase;
			}

			if (GetForce(FromUnitS, out FromBase))
			{
				if (!GetForce(ToUnitS, out ToBase)) return TFlxFormulaErrorValue.ErrNA;
				return Number * FromBase / ToBase;
			}

			if (GetEnergy(FromUnitS, out FromBase))
			{
				if (!GetEnergy(ToUnitS, out ToBase)) return TFlxFormulaErrorValue.ErrNA;
				return Number * FromBase / ToBase;
			}

			if (GetPower(FromUnitS, out FromBase))
			{
				if (!GetPower(ToUnitS, out ToBase)) return TFlxFormulaErrorValue.ErrNA;
				return Number * FromBase / ToBase;
			}

			if (GetMagnetism(FromUnitS, out FromBase))
			{
				if (!GetMagnetism(ToUnitS, out ToBase)) return TFlxFormulaErrorValue.ErrNA;
				return Number * FromBase / ToBase;
			}

			double FromOffset;
            double ToOffset;
			if (GetTemperature(FromUnitS, out FromBase, out FromOffset))
			{
				if (!GetTemperature(ToUnitS, out ToBase, out ToOffset)) return TFlxFormulaErrorValue.ErrNA;
				// Offsets are divided by ToPrefix because Number already was. Example, 212 "F" to
				// "C": (212 - 32) * (5/9) / 1 - 0 = 100; and back from 100 "C" to "F": 100 * 1 /
				// (5/9) + 32 = 212.
				return ((Number + FromOffset / ToPrefix) * FromBase / ToBase) - ToOffset / ToPrefix;
			}
            
			if (GetVolume(FromUnitS, out FromBase))
			{
				if (!GetVolume(ToUnitS, out ToBase)) return TFlxFormulaErrorValue.ErrNA;
				return Number * FromBase / ToBase;
			}

			return TFlxFormulaErrorValue.ErrNA;
		}

		/// <summary>
		/// Returns grams per unit, with "g" as 1; an unknown unit yields false and 0, as in every
		/// table below.
		/// </summary>
		private static bool GetMass(string uom, out double Value)
		{
			switch (uom)
			{
				case "g":
					Value = 1;		
					return true;

				case "sg":
					Value = 14593.9029372064;		
					return true;

				case "lbm":
					Value = 453.59237;		
					return true;

				case "u":
					Value = 1.66053100460465E-24;		
					return true;

				case "ozm":
					Value = 28.349523125;		
					return true;
			}
			Value = 0;
			return false;
		}

		/// <summary>
		/// Metres per unit; "m" is 1.
		/// </summary>
		private static bool GetDistance(string uom, out double Value)
		{
			switch (uom)
			{
				case "m":
					Value = 1;		
					return true;
				
				case "mi":
					Value = 1609.344;		
					return true;

				case "Nmi":
					Value = 1852;		
					return true;

				case "in":
					Value = .0254;		
					return true;

				case "ft":
					Value = .3048;						
					return true;

				case "yd":
					Value = .9144;		
					return true;

				case "ang":
					Value = 1.0E-10;		
					return true;
				case "pica":
					Value = .0042333333333333300;		
					return true;
			}
			Value = 0;
			return false;
		}

		/// <summary>
		/// Seconds per unit; 1 "yr" to "day" is 31557600 / 86400 = 365.25.
		/// </summary>
		private static bool GetTime(string uom, out double Value)
		{
			switch (uom)
			{
				case "yr":
					Value = 31557600;		
					return true;
				
				case "day":
					Value = 86400;		
					return true;

				case "hr":
					Value = 3600;		
					return true;

				case "mn":
					Value = 60;		
					return true;

				case "sec":
					Value = 1;		
					return true;
			}
			Value = 0;
			return false;
		}

		/// <summary>
		/// Pascals per unit; paired case labels are alternative names for one factor.
		/// </summary>
		private static bool GetPressure(string uom, out double Value)
		{
			switch (uom)
			{
				case "Pa":
				case "p":
					Value = 1;		
					return true;
				
				case "atm":
				case "at":
					Value = 101325;		
					return true;

				case "mmHg":
					Value = 133.322368421053;		
					return true;
			}
			Value = 0;
			return false;
		}

		/// <summary>
		/// Newtons per unit.
		/// </summary>
		private static bool GetForce(string uom, out double Value)
		{
			switch (uom)
			{
				case "N":
					Value = 1;		
					return true;

				case "dyn":
				case "dy":
					Value = .00001;		
					return true;

				case "lbf":
					Value = 4.4482216152605;		
					return true;
			}
			Value = 0;
			return false;
		}

		/// <summary>
		/// Joules per unit; "J" is 1.
		/// </summary>
		private static bool GetEnergy(string uom, out double Value)
		{
			switch (uom)
			{
				case "J":
					Value = 1;		
					return true;

				case "e":
					Value = .0000001;		
					return true;

				case "c":
					Value = 4.184;		
					return true;

				case "cal":
					Value = 4.1868;		
					return true;

				case "ev":
				case "eV":
					Value = 1.60219000146921E-19;		
					return true;

				case "HPh":
				case "hh":
					Value = 2684519.53769617;		
					return true;

				case "wh":
				case "Wh":
					Value = 3600;		
					return true;

				case "flb":
					Value = 1.3558179483314;		
					return true;

				case "BTU":
				case "btu":
					Value = 1055.05585262;		
					return true;
			}
			Value = 0;
			return false;
		}

		/// <summary>
		/// Power uses "HP" as its base, so "W" holds horsepower per watt: 1 "kW" becomes 1000 W and
		/// then 1000 * 0.00134102208959503 ≈ 1.341 HP.
		/// </summary>
		private static bool GetPower(string uom, out double Value)
		{
			switch (uom)
			{
				case "HP":
				case "h":
					Value = 1;		
					return true;

				case "W":
				case "w":
					Value = .00134102208959503;		
					return true;
			}
			Value = 0;
			return false;
		}

		/// <summary>
		/// Teslas per unit.
		/// </summary>
		private static bool GetMagnetism(string uom, out double Value)
		{
			switch (uom)
			{
				case "T":
					Value = 1;		
					return true;

				case "ga":
					Value = .0001;		
					return true;
			}
			Value = 0;
			return false;
		}

		/// <summary>
		/// Factor converts one degree to Celsius degrees, and Offset is added before scaling, so
		/// Celsius = (x + Offset) * Factor; Kelvin shares the Celsius factor.
		/// </summary>
		private static bool GetTemperature(string uom, out double Factor, out double Offset)
		{
			switch (uom)
			{
				case "C":
				case "cel":
					Factor = 1;
					Offset = 0;
					return true;

				case "F":
				case "fah":
					Factor = 5 / 9d;
					Offset = -32;
					return true;

				case "K":
				case "kel":
					Factor = 1;
					Offset = -273.15;
					return true;
			}
			Factor = Offset = 0;
			return false;
		}

		/// <summary>
		/// Volume is counted in teaspoons ("tsp" is 1), so 1 "gal" to "cup" is 768 / 48 = 16.
		/// </summary>
		private static bool GetVolume(string uom, out double Value)
		{
			switch (uom)
			{
				case "tsp":
					Value = 1;		
					return true;

				case "tbs":
					Value = 3;		
					return true;

				case "oz":
					Value = 6;		
					return true;

				case "cup":
					Value = 48;		
					return true;

				case "pt":
				case "us_pt":
					Value = 96;		
					return true;

				case "uk_pt":
					Value = 115.291192848466;		
					return true;

				case "qt":
					Value = 192;		
					return true;

				case "gal":
					Value = 768;		
					return true;

				case "l":
				case "lt":
					Value = 202.884136211058;		
					return true;
			}
			Value = 0;
			return false;
		}

		/// <summary>
		/// A prefix is only considered when the text after the first character is a base unit from
		/// this list, and single-character strings never qualify, so "m" stays metres while "mm"
		/// can become millimetres. The check is case-sensitive.
		/// </summary>
		private static bool CanHavePrefix(string s)
		{
			if (s.Length < 2) return false;
			switch (s.Substring(1))
			{
				case "ang":
				case "atm":
				case "sec":
				case "dyn":
				case "cal":
				case "kel":
				case "Pa":
				case "at":
				case "dy":
				case "eV":
				case "ev":
				case "Wh":
				case "wh":
				case "ga":
				case "lt":
				case "mmHg":
				case "J":
				case "K":
				case "N":
				case "T":
				case "W":
				case "c":
				case "e":
				case "g":
				case "l":
				case "m":
				case "p":
				case "u":
				case "w":
					return true;
			}
			return false;
		}

		private string RemovePrefix(string uom, ref double Number, bool reverse)
		{
			// Example "sg": its tail "g" is in the list, but 's' has no multiplier, so sequence is
			// 0 and "sg" is returned whole for the mass table.
			if (!CanHavePrefix(uom)) return uom;

			double sequence = GetPrefixMultiplier(uom);
			if (sequence == 0) return uom;

			// With reverse true, the factor multiplies Number: "km" turns 2 into 2000 and returns
			// "m".
			if (reverse)
				Number = Number * sequence;
			else
				Number = Number / sequence;

			return uom.Substring(1);
		}

		private double GetPrefixMultiplier(string uom)
		{
			// A string too short to hold both a prefix and a unit reports 0, the no-prefix value.
			if (uom.Length < 2) return 0;
			return GetMultiplierFromPrefix(uom[0]);
		}

		/// <summary>
		/// Maps a prefix letter to its power-of-ten factor; any other character returns 0, which
		/// RemovePrefix reads as no prefix.
		/// </summary>
		private static double GetMultiplierFromPrefix(char upfix)
		{
			switch (upfix)
			{
				case 'E': return 1E+18;
				case 'P': return 1E+15;
				case 'T': return 1E+12;
				case 'G': return 1E+9;
				case 'M': return 1E+6;
				case 'k': return 1E+3;
				case 'h': return 100;
				case 'e': return 10;

				case 'd': return 00.1;
				case 'c': return 0.01;
				case 'm': return .001;
				case 'u': return .000001;
				case 'n': return .000000001;
				case 'p': return 1E-12;
				case 'f': return 1E-15;
				case 'a': return 1E-18;
				default: return 0;
			}
		}
	}
}
