/*
 * Formats a number as text rounded to a given count of decimals, default 2, with or without group
 * separators. Arguments are read last to first: the optional no-separators flag, the optional
 * digit count, then the number. Any error argument is returned at once, and digits beyond 15 are
 * added as trailing zeros.
 */
using System.Globalization;

namespace FlexCel.Core
{
	internal sealed class ScriptPipeline : CSDemo
	{
		#region Constructors
		internal ScriptPipeline(int RollbackCalled, OAuthProvider OnSerialized, TrampolineSym VerifyText) : base(RollbackCalled, OnSerialized, VerifyText)
		{
		}
		#endregion

		#region Overrides
		internal override object TryGetType(ChangePassword LastError, DoubleOps EventLog, MisfireHandler ZoomOut, TEvalState CatchType, CodeTimer Logging)
		{
			bool bCommas = false;
			if (OldParameter > 2)
			{
				object rCommas = LastError.Reshow(EventLog, CatchType, Logging);
				if (rCommas is TFlxFormulaErrorValue) return rCommas;
				if (!NotFound.TestUpdate(rCommas, out bCommas))return TFlxFormulaErrorValue.ErrValue;
			}

			int digits = 2;
			if (OldParameter > 1)
			{
				object rDigits = LastError.Reshow(EventLog, CatchType, Logging);
				if (rDigits is TFlxFormulaErrorValue) return rDigits;
				TFlxFormulaErrorValue ret;
				if (!NotFound.SetChildByRole(rDigits, out digits, out ret)) return ret;
			}
			if (digits > 127) return TFlxFormulaErrorValue.ErrValue;

			object ROut = LastError.Reshow(EventLog, CatchType, Logging);
			if (ROut is TFlxFormulaErrorValue) return ROut;
			double dROut;
			if (!NotFound.RefreshHandler(ROut, out dROut, EventLog.TableName)) return TFlxFormulaErrorValue.ErrValue;

			int negParensDigits = digits;
			if (negParensDigits < 0) negParensDigits = 0;
			if (negParensDigits > 15) negParensDigits = 15;

			dROut = NotFound.AsPost(dROut, digits);
			// "F" is chosen when the flag is true and writes no group separators, while "N" adds
			// them; 1234.5 with 1 digit gives "1,234.5" under "N" in a culture that groups with
			// commas.
			string numberFormat = (bCommas? "F" : "N") +  negParensDigits.ToString(CultureInfo.InvariantCulture);
			string sret = dROut.ToString(numberFormat, CultureInfo.CurrentCulture);
			// A negative value that rounds to zero can format as "-0", which is shown as "0".
			if (sret == "-0") sret = "0";

			if (digits > negParensDigits) sret += new string('0', digits - negParensDigits);
			return sret;
		}
		#endregion
	}
}
