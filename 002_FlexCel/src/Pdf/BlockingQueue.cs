/*
 * Runs converter groups over the items of an IconBarMargin. DayOfMonth.EnterBusy turns each
 * ErrorDialog in ReqTimedOut into a list of ids. Each id picks a Tokens group from Descriptor, and
 * a cursor walk tries that group's converters at every step, one full walk per id.
 */
namespace FlexCel.Pdf
{
	internal class BlockingQueue: ConsoleRunner
	{
		internal void CreateMono(IconBarMargin LastUsedAt, Int32Enum HasFiles)
		{
			ErrorDialog[] S = LastUsedAt.ReqTimedOut;

			// A null or empty ReqTimedOut does nothing.
			if (S == null || S.Length == 0) return;

			for (int i = 0; i < S.Length; i++)
			{
				ushort[] Ids = DayOfMonth.EnterBusy(S[i]);
				if (Ids != null)
				{
                    for (int Idx = 0; Idx < Ids.Length; Idx++)
                    {
                        Tokens Rs = Descriptor[Ids[Idx]];
                        // ToParseable(true) picks which cursor loop walks the items. Both loops
                        // run the same first-match search at depth 0.
                        if (Rs.ToParseable(true))
                        {
                            LastUsedAt.EmitEquality();
                            while (LastUsedAt.InitProducers())
                            {
                                for (int j = 0; j < Rs.OAKLEY1024.Length; j++)
                                {
                                    DualConverter c = Rs.OAKLEY1024[j];
                                    // Null slots are skipped, and the first converter that returns
                                    // true ends the search for this step.
                                    if (c != null && c.NotReachable(LastUsedAt, Descriptor, 0, HasFiles, Rs.DeviceName))
                                        break;
                                }
                                LastUsedAt.ExecuteAsGet();
                            }
                        }
                        else 
						{
							LastUsedAt.GetIndexOf();
							while (LastUsedAt.ImportInt())
							{
								for (int j = 0; j < Rs.OAKLEY1024.Length; j++)
								{
									DualConverter c = Rs.OAKLEY1024[j];
									if (c != null && c.NotReachable(LastUsedAt, Descriptor, 0, HasFiles, Rs.DeviceName))
										break;
								}
								LastUsedAt.GetOverlap();
							}
						
						}
                    }
				}
			}
		}
	}
}
