/*
 * Maps object numbers to index positions and can invert, list or export the mapping; AddAcceptType
 * also records each position with Cancelled.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Represents positions of object numbers in cross ref table. It translates an Object Number to a position in the file.
	/// </summary>
	internal class SimpleRecord
	{
        internal Dictionary<int, int> ExpectedXml = new Dictionary<int, int>();
		//bitween offsets and XrefType
		internal BaseBrushTool Cancelled = new BaseBrushTool();
		
		/// <summary>
		/// Inverts the map into an array indexed by value, so values must be distinct and lie in
		/// 0..Count-1; for example, {7→0, 3→1} gives [7, 3].
		/// </summary>
		internal int[] DeleteBlob()
	    {
		    int[] Result = new int[ExpectedXml.Count];

		    foreach (int n in ExpectedXml.Keys)
		    {
			    Result[ExpectedXml[n]] = n;
		    }
		    return Result;
	    }
		
	    internal bool GetSemantics(int Buttons)
	    {
		    return ExpectedXml.ContainsKey(Buttons);
	    }

	    public int RoutePattern
	    {
		    get{return ExpectedXml.Count;}
	    }

	    internal bool GridMouseEnter(int AStringArray, out int IsExpando)
	    {
		    return ExpectedXml.TryGetValue(AStringArray, out IsExpando);
	    }

	    internal void TestFile(int ProjectItems, int Expiry)
	    {
		    // Dictionary.Add throws ArgumentException on a duplicate object number.
		    ExpectedXml.Add(ProjectItems, Expiry);
	    }

	    internal void AddAcceptType(int FormValues, int PrefSize, MvxCommand CurrentObject)
	    {
		    TestFile(FormValues, PrefSize);
		    Cancelled.BitCount(PrefSize, CurrentObject );
	    }

	    internal int EscapeTest()
	    {
		    // Starts at 0, so an empty map, or one with only negative keys, returns 0.
		    int LastObj = 0;
		    foreach (int n in ExpectedXml.Keys)
		    {
			    if (n > LastObj)
				    LastObj = n;
		    }
		    return LastObj;
	    }

	    internal void UrlFor(FlexCel.Core.SingletonCache CallZone)
	    {
		    // Each key is cast to uint, so a negative key becomes a large value.
		    foreach (int k in ExpectedXml.Keys)
			    CallZone.Add((uint)k);
	    }
    }
}
