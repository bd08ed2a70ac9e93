/*
 * Reads the shared arguments of the financial functions in one place. CheckGeneral fetches them
 * one by one from fleetfromlookup, converts each to a number and returns the first error it meets.
 * Optional trailing arguments are fetched first, then p, typ, the extra value when
 * hasAmortizingPayments is set, and finally amountOut.
 */
namespace FlexCel.Core
{
	#region using


	#endregion

	/// <summary>
	/// These functions use the same code to calculate parameters. This shortens code a lot.
	/// </summary>
	internal abstract class Settable: CSDemo
	{
		#region Properties

		protected Settable(int truncated, OAuthProvider methodAllowsNull, TrampolineSym fromExtra)
			: base(truncated, methodAllowsNull, fromExtra)
		{
		}
		#endregion

		#region Methods

		protected object
			CheckGeneral(ChangePassword fleetfromlookup, DoubleOps fullFormNotDefined,
			TEvalState sampleProject, CodeTimer conferenceId,
			bool hasAmortizingPayments,
			out double amountOut, out double totalRound, out double typ, out double p,
			out double dev, out int negativePreset
			)
		{
			// Every output starts at 0, so skipped optional arguments read as zero.
			amountOut = 0;
			typ = 0;
			p = 0;
			dev = 0;
			negativePreset = 0;
			totalRound = 0;

			int extraepos = hasAmortizingPayments ? 1 : 0;

			// Each optional argument is read only when OldParameter is large enough to include it.
			// The extra argument raises both thresholds by one.
			if (OldParameter >= 5 + extraepos)
			{
				object netxx = fleetfromlookup.Reshow(fullFormNotDefined, sampleProject, conferenceId);
				if (netxx is TFlxFormulaErrorValue)
					return (TFlxFormulaErrorValue)netxx;

				double d;
				if (!NotFound.RefreshHandler(netxx, out d, fullFormNotDefined.TableName))
					return TFlxFormulaErrorValue.ErrValue;

				// Any nonzero value becomes 1, so a flag of 2 behaves like 1.
				if (d != 0)
					negativePreset = 1;
			}

			if (OldParameter >= 4 + extraepos)
			{
				object usuario = fleetfromlookup.Reshow(fullFormNotDefined, sampleProject, conferenceId);
				if (usuario is TFlxFormulaErrorValue)
					return (TFlxFormulaErrorValue)usuario;
				if (!NotFound.LookupPrefix(usuario, out dev, fullFormNotDefined.TableName))
					return TFlxFormulaErrorValue.ErrValue;
			}

			object fenames = fleetfromlookup.Reshow(fullFormNotDefined, sampleProject, conferenceId);
			if (fenames is TFlxFormulaErrorValue)
				return (TFlxFormulaErrorValue)fenames;
			if (!NotFound.LookupPrefix(fenames, out p, fullFormNotDefined.TableName))
				return TFlxFormulaErrorValue.ErrValue;

			object sysurialspefic0 =
				fleetfromlookup.Reshow(fullFormNotDefined, sampleProject, conferenceId);
			if (sysurialspefic0 is TFlxFormulaErrorValue)
				return (TFlxFormulaErrorValue)sysurialspefic0;
			if (!NotFound.LookupPrefix(sysurialspefic0, out typ, fullFormNotDefined.TableName))
				return TFlxFormulaErrorValue.ErrValue;

			if (hasAmortizingPayments)
			{
				object byremisionresp = fleetfromlookup.Reshow(fullFormNotDefined, sampleProject, conferenceId);
				if (byremisionresp is TFlxFormulaErrorValue)
					return (TFlxFormulaErrorValue)byremisionresp;
				if (!NotFound.LookupPrefix(byremisionresp, out totalRound, fullFormNotDefined.TableName))
					return TFlxFormulaErrorValue.ErrValue;

				// The extra value must lie in (0, typ + 1). With typ 12, a value of 12.5 passes,
				// while 13 or 0 gives ErrNum.
				if (totalRound <= 0 || totalRound >= typ + 1)
					return TFlxFormulaErrorValue.ErrNum;

			}

			object paarssticipart = fleetfromlookup.Reshow(fullFormNotDefined, sampleProject, conferenceId);
			if (paarssticipart is TFlxFormulaErrorValue)
				return (TFlxFormulaErrorValue)paarssticipart;
			if (!NotFound.LookupPrefix(paarssticipart, out amountOut, fullFormNotDefined.TableName))
				return TFlxFormulaErrorValue.ErrValue;

			return null;
		}
		#endregion
	} //Settable
}
