/*
 * Models PDF graphics state resources and small sortable keys. ToolManager writes an ExtGState.
 * RegisterTypes puts its "name gs" operator into a content stream. AsOctal writes the name and an
 * object reference into a resource dictionary, reserving the object id on first use, and ParseFile
 * later writes the object under that id. When a soft mask is present, ParseFile also reserves an
 * id for a transparency-group form XObject, references it from an SMask dictionary, and writes it
 * through YieldChars. DoubleOps and IndentType each sort on a single field, and the two sealed
 * dictionary types name common map shapes.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
	#region ExtGState
	internal class ToolManager : IComparable
	{
    private int SetParent;
    private int ends;
    private string Sup;
    private int NoInput;
    private FilterAdded Highlight;
    private int StringOps;
    private TPdfToken Tokenator;
		
    public ToolManager(int accessDto, int cacheProperties_disableIndexes, TPdfToken sampleError, FilterAdded Src, string ClientTag)
		{
      SetParent = accessDto;
      StringOps = cacheProperties_disableIndexes;
      Tokenator = sampleError;
      Highlight = Src;
      Sup = ClientTag;
		}

		public void RegisterTypes(JsonArray Content2)
		{
      CaptureNode.ObjectParse(Content2, ExternToken + " " + CustomPolicy.GetLine(TPdfToken.Commandgs));
		}

		public void AsOctal(JsonArray Content2, MetaDataImport Unused)
		{
      CaptureNode.ReplaceService(Content2, ExternToken + " ");
			// The id is reserved only once, so repeated references reuse the same object;
			// ParseFile writes the object under this id.
			if (ends <= 0) ends = Unused.GetTypeSpec();
      MySpecificDto.TestPrimary(Content2, ends);			
		}

		public string ExternToken
		{
			get
			{
        // For SetParent 3, the name is the GStatePrefix text followed by 3.
        return CustomPolicy.GetLine(TPdfToken.GStatePrefix) + SetParent.ToString(CultureInfo.InvariantCulture);
			}
		}

    public void ParseFile(JsonArray Content, MetaDataImport NN)
		{
      MySpecificDto.StoreKey(NN, Content, ends);
      RegexReader.FindType(Content);
      RegexReader.TestMapIdField(Content, TPdfToken.TypeName, TPdfToken.ExtGStateName);
      // StringOps is a 0–255 value scaled to 0–1 before writing; 255 gives 1 and 128 gives about
      // 0.502.
      RegexReader.EventEntry(Content, Tokenator, NullOptimizer.CommitAsync(StringOps / 255.0));

			if (Highlight.ColumnCalendar != null)
			{
				// The mask form gets its own object id; G below points to it, and YieldChars
				// writes that object under the same id.
				NoInput = NN.GetTypeSpec();
        CaptureNode.ObjectParse(Content, CustomPolicy.GetLine(TPdfToken.SMaskName));

        RegexReader.FindType(Content);
        RegexReader.TestMapIdField(Content, TPdfToken.TypeName, TPdfToken.MaskName);
        RegexReader.TestMapIdField(Content, TPdfToken.SName, TPdfToken.AlphaName);
        CaptureNode.ReplaceService(Content, CustomPolicy.GetLine(TPdfToken.GName) + " ");
        MySpecificDto.TestPrimary(Content, NoInput);

        RegexReader.DefineConstant(Content);
			}

      // Closes the ExtGState dictionary; the inner DefineConstant above closes only the SMask
      // dictionary.
      RegexReader.DefineConstant(Content);
      
      MySpecificDto.NeedsDummy(Content);

      // The form XObject is written after the ExtGState object is complete, not nested inside it.
      if (Highlight.ColumnCalendar != null) YieldChars(Content, NN);

		}

    public void YieldChars(JsonArray Content, MetaDataImport NN)
		{
      MySpecificDto.StoreKey(NN, Content, NoInput);

      RegexReader.FindType(Content);
      // Length is the length of the ColumnCalendar string, used as the stream's byte count.
      RegexReader.IsTimeIncluded(Content, TPdfToken.LengthName, Highlight.ColumnCalendar.Length);
      RegexReader.TestMapIdField(Content, TPdfToken.TypeName, TPdfToken.XObjectName);
      RegexReader.TestMapIdField(Content, TPdfToken.SubtypeName, TPdfToken.FormName);
      RegexReader.EventEntry(Content, TPdfToken.BBoxName, Sup);
      CaptureNode.ObjectParse(Content, CustomPolicy.GetLine(TPdfToken.GroupName));
      RegexReader.FindType(Content);
      RegexReader.TestMapIdField(Content, TPdfToken.SName, TPdfToken.TransparencyName);
      RegexReader.DefineConstant(Content);
      
      // Resources are written only when CachedString is set; the text it returns becomes the
      // dictionary body.
      if (Highlight.CachedString != null)
			{
        CaptureNode.ObjectParse(Content, CustomPolicy.GetLine(TPdfToken.ResourcesName));
        RegexReader.FindType(Content);
        CaptureNode.ReplaceService(Content, Highlight.CachedString(Content, NN));
        RegexReader.DefineConstant(Content);
			}

      RegexReader.DefineConstant(Content);
			PlaceGeoJson.InputWithGuid(Content);
      CaptureNode.ReplaceService(Content, Highlight.ColumnCalendar);
      PlaceGeoJson.OpenMethod(Content);

      MySpecificDto.NeedsDummy(Content);
		}

		#region IComparable Members

        /// <summary>
        /// The mask content and bounding box are compared ordinally. The mask resources are not
        /// compared, so states that differ only in those compare as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            // Anything that is not a ToolManager, including null, gives -1. Keys are compared in
            // the order alpha value, Tokenator, mask content, then bounding box; SetParent and the
            // reserved object ids are not compared.
            ToolManager o = obj as ToolManager;
            if (o == null) return -1;

            int r = StringOps.CompareTo(o.StringOps);
            if (r != 0) return r;

            r = Tokenator.CompareTo(o.Tokenator);
            if (r != 0) return r;

            // String.Compare puts null before any string and treats two nulls as equal, so states
            // without a mask sort first among those with equal alpha and key.
            r = System.String.Compare(Highlight.ColumnCalendar, o.Highlight.ColumnCalendar, System.StringComparison.Ordinal);
            if (r != 0) return r;
            r = System.String.Compare(Sup, o.Sup, System.StringComparison.Ordinal);
            if (r != 0) return r;

            return 0;            
        }

		#endregion
	}

	#endregion

  internal class DoubleOps : IComparable
  {
    internal int HeadersCache;
    internal int SectTarget;

    internal DoubleOps(int Xres, int rgb3Arr)
    {
      HeadersCache = Xres;
      SectTarget = rgb3Arr;
    }

  	#region IComparable Members

  	public int CompareTo(object obj)
  	{
  		// Only HeadersCache decides the order and SectTarget is ignored; a null or non-DoubleOps
  		// argument gives -1.
  		DoubleOps d = obj as DoubleOps;
  		if (d == null) return -1;

  		return HeadersCache.CompareTo(d.HeadersCache);
  	}

  	#endregion
  }

	#region Double8

	internal class IndentType : IComparable
	{
    internal uint SpinOutGamma;
    internal uint MdFinal;
    internal uint ContextEntries;
    internal uint IndexHint;
    internal uint ColorOutHigh;

    internal IndentType(uint Xres, uint Results, uint level, uint tmulter, uint delims)
		{
      SpinOutGamma = Xres;
      MdFinal = Results;
      ContextEntries = level;
      IndexHint = tmulter;
      ColorOutHigh = delims;
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			// Only MdFinal decides the order and the other four fields are ignored; a null or
			// non-IndentType argument gives -1.
			IndentType d = obj as IndentType;
			if (d == null) return -1;

			return MdFinal.CompareTo(d.MdFinal);
		}

		#endregion
	}

	#endregion

	#region Helpers
	#region EnumerateHelpers

	/// <summary>
	/// Named dictionary types: one maps strings to MethodSymbols, the other maps ints to ints.
	/// </summary>
	internal sealed class EnumSerializer: Dictionary<string, MethodSymbols> {}
  internal sealed class PatternMatcher : Dictionary<int, int>{}; 
	#endregion
	#endregion
}
