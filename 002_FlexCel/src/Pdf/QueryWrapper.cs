namespace FlexCel.Pdf{
internal static class QueryWrapper
{
    /// <summary>
    /// Writes a BDC marked-content operator named textSymbol; a property dictionary is emitted only
    /// when an MCID (zero or more) or extra data is given.
    /// </summary>
    internal static void IsOverridden(SetReader ws, string textSymbol, int mcid, string data)
    {
		DynamicUtils.VisitPredicate(ws, "/" + textSymbol);		
		// The dictionary brackets open and close under the same test, so they stay balanced.
		if (mcid >= 0 || !string.IsNullOrEmpty(data))
		{
			MongoGridFS.DestroyCore(ws);
		}
		if (mcid >= 0)
		{				
			DynamicUtils.VisitPredicate(ws, SampleSignaler.MatchLastAndBr(TPdfToken.MCIDName));
			DynamicUtils.VisitPredicate(ws, " ");
			DynamicUtils.VisitPredicate(ws, mcid.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}				
        if (!string.IsNullOrEmpty(data)) 
		{
			DynamicUtils.VisitPredicate(ws, data);
        }
		if (mcid >= 0 || !string.IsNullOrEmpty(data))
		{
			MongoGridFS.IsProcedure(ws);
		}
		DynamicUtils.GetPadding(ws, SampleSignaler.MatchLastAndBr(TPdfToken.CommandBDC));
	}

    /// <summary>
    /// Writes EMC, which closes the innermost open marked-content sequence.
    /// </summary>
    internal static void Test2x1x0(SetReader moreData)
    {
		DynamicUtils.GetPadding(moreData, SampleSignaler.MatchLastAndBr(TPdfToken.CommandEMC));
    }
}}
