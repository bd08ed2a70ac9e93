/*
 * Builds TraceLogWriter pairs from a string and a value, hands their array to EndXPos.AddDelegate,
 * and then evaluates a final expression. One GetCredentials value is recorded per argument, with
 * GetExactType called after each. One more, sourceArgtype, is recorded and passed back to
 * WriteLabelList before each return from the try block. The finally block calls GetEvents to match
 * the AddDelegate call.
 */
namespace FlexCel.Core
{
	internal class XmlProcessor : CSDemo
	{
		/// <summary>
		/// Creates a <see cref="XmlProcessor"/>.
		/// </summary>
		internal XmlProcessor(int description, OAuthProvider IN, TrampolineSym udpMsg): base(description, IN, udpMsg)
		{
		}


		internal override object TryGetType(ChangePassword CreateAlternate, DoubleOps SelectFields, MisfireHandler IsSql, TEvalState TotalInMinutes, CodeTimer AddHours)
		{
			int[] workaroundTypes = new int[PropertyMapped];
			int sourceArgtype;

			for (int i = 0; i < workaroundTypes.Length; i++)
			{
				workaroundTypes[i] = CreateAlternate.GetCredentials();
				CreateAlternate.GetExactType();
			}

			sourceArgtype = CreateAlternate.GetCredentials();

			TraceLogWriter[] casts = new TraceLogWriter[(PropertyMapped-1) / 2];
			TotalInMinutes.EndXPos.AddDelegate(casts);
			try
			{
				// Pairs are filled from last to first, and each uses two recorded values. With
				// PropertyMapped 5 there are 2 pairs: pair 1 uses indexes 4 and 3, pair 0 uses 2
				// and 1, and index 0 serves the final expression.
				int typeI = workaroundTypes.Length - 1;
				for (int i = casts.Length - 1; i >= 0; i--)
				{
					CreateAlternate.WriteLabelList(workaroundTypes[typeI]); typeI--;
					string ctx = IsSql.Reshow(SelectFields, TotalInMinutes, AddHours) as string;
					// A null, non-string or empty name gives ErrNA.
					if (string.IsNullOrEmpty(ctx))
					{
						CreateAlternate.WriteLabelList(sourceArgtype);
						return TFlxFormulaErrorValue.ErrNA;
					}
					CreateAlternate.WriteLabelList(workaroundTypes[typeI]); typeI--;

					object workaround = NotFound.GetFooterBytes(CreateAlternate.PeekByte(SelectFields, SeatAssignment.IsShutdown, TotalInMinutes, AddHours), true, SelectFields.TableName);

					casts[i] = new TraceLogWriter(ctx, workaround);
				}

				CreateAlternate.WriteLabelList(workaroundTypes[0]);

				DoubleOps cellParams = SelectFields.Locate();
				cellParams.Division = true;

				//Actual main result.
				object result = CreateAlternate.Reshow(cellParams, TotalInMinutes, AddHours);

				CreateAlternate.WriteLabelList(sourceArgtype);

				return result;
			}
			finally
			{
				TotalInMinutes.EndXPos.GetEvents();
			}
		}
	}
}
