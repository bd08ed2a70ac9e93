namespace FlexCel.Pdf{
internal static class QueryWrapper
{
    /// <summary>
    /// Writes a BDC marked-content operator named textSymbol; a property dictionary is always
    /// emitted, holding an MCID (zero or more) and extra data when given.
    /// </summary>
    internal static void IsOverridden(SetReader ws, string textSymbol, int mcid, string data)
    {
		DynamicUtils.VisitPredicate(ws, "/" + textSymbol);		
		MongoGridFS.DestroyCore(ws);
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
		MongoGridFS.IsProcedure(ws);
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
