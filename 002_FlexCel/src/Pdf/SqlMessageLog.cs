/*
 * Holds per-font data shared by the writers: a SimpleFactory source and an optional AssemblyEx
 * map, created only when Scheme is true. MergeGenerated reserves an object number lazily. Flipbit
 * does nothing until that number exists and writes only once. It writes the data stream and then
 * an XML metadata stream. Each stream is followed by a separate object holding its length,
 * measured from the stream position before and after the body.
 */
using FlexCel.Core;
using System.Xml;
using System.Globalization;

namespace FlexCel.Pdf
{
	internal class SqlMessageLog
	{
		/// <summary>
		/// -1 until MergeGenerated reserves an object number.
		/// </summary>
		private int Leased;
		/// <summary>
		/// Set once Flipbit has written, so later calls return immediately.
		/// </summary>
		private bool GetByOid;
		internal AssemblyEx WorkerBuses;

		internal readonly SimpleFactory MaxAuthTimeBox;

		internal SqlMessageLog(bool Scheme, SimpleFactory SelectedText)
		{
			Leased = -1;
			if (Scheme)
			{
				WorkerBuses = new AssemblyEx();
				WorkerBuses.DrawTab(0, 0);
			}

			MaxAuthTimeBox = SelectedText;
			GetByOid = false;
		}

		internal int MergeGenerated(JsonArray OpenIdChannel, MetaDataImport PurgeStorage)
		{
			if (Leased == -1)
			{
				Leased = PurgeStorage.GetTypeSpec();
			}
			return Leased;
		}

		internal void Flipbit(JsonArray ShowRoot, MetaDataImport FloatValue, bool MinCount, string ComboBox)
		{
			// Nothing is written unless MergeGenerated has run first.
			if (GetByOid || Leased == -1) return;
			GetByOid = true;
			// Reserves two more numbers: one for the length object and one for the metadata
			// stream.
			int ReverseString = FloatValue.GetTypeSpec();
			int EmitUpdated = FloatValue.GetTypeSpec();


			MySpecificDto.StoreKey(FloatValue, ShowRoot, Leased);

			byte[] MaximumLength = MaxAuthTimeBox.TryFindParent(WorkerBuses);

			PlaceGeoJson.LoadViewModel(ShowRoot, ReverseString, MinCount, new TPdfToken[]{TPdfToken.Length1Name, TPdfToken.MetadataName}, new string[]{MaximumLength.Length.ToString(CultureInfo.InvariantCulture), MySpecificDto.EntireBuffer(EmitUpdated)});
			// Position before the body; the difference from the position after writing becomes the
			// stored length.
			long SizeRestrictionValue = ShowRoot.OAuthVersion;
			bool Marshal = ShowRoot.XrdsUrl;
			try
			{
				// The flag is changed only around the body and restored in finally, even if
				// writing throws.
				ShowRoot.XrdsUrl = MinCount;
				ShowRoot.GetToken(MaximumLength);
			}
			finally
			{
				ShowRoot.XrdsUrl = Marshal;
			}
			long ExtIdConflictFlags = ShowRoot.OAuthVersion;
			PlaceGeoJson.OpenMethod(ShowRoot);
			MySpecificDto.NeedsDummy(ShowRoot);


			MySpecificDto.StoreKey(FloatValue, ShowRoot, ReverseString);
			// The length goes in its own object because it is known only after the body is
			// written.
			CaptureNode.ObjectParse(ShowRoot, (ExtIdConflictFlags - SizeRestrictionValue).ToString(CultureInfo.InvariantCulture));
			MySpecificDto.NeedsDummy(ShowRoot);

			VerifyName(ShowRoot, FloatValue, EmitUpdated, ComboBox);
		}

		private void VerifyName(JsonArray Stylizer, MetaDataImport MaxRecursions, int IsValueType, string HasEndTag)
		{
			MySpecificDto.StoreKey(MaxRecursions, Stylizer, IsValueType);
			// Number for the metadata stream's length object, written after the stream in the same
			// way as above.
			int TooltipValue = MaxRecursions.GetTypeSpec();

			PlaceGeoJson.LoadViewModel(Stylizer, TooltipValue, false, new TPdfToken[]{TPdfToken.TypeName, TPdfToken.SubtypeName}, new string[]{CustomPolicy.GetLine(TPdfToken.MetadataName), CustomPolicy.GetLine(TPdfToken.XMLName)});
			long LaterElem = Stylizer.OAuthVersion;
			bool PreviewData = Stylizer.XrdsUrl;
			try
			{
				// The metadata body is always written with the flag off, whatever the caller
				// passed.
				Stylizer.XrdsUrl = false;
				FindAll(Stylizer, HasEndTag);
			}
			finally
			{
				Stylizer.XrdsUrl = PreviewData;
			}
			long HashKey = Stylizer.OAuthVersion;
			PlaceGeoJson.OpenMethod(Stylizer);
			MySpecificDto.NeedsDummy(Stylizer);


			MySpecificDto.StoreKey(MaxRecursions, Stylizer, TooltipValue);
			CaptureNode.ObjectParse(Stylizer, (HashKey - LaterElem).ToString(CultureInfo.InvariantCulture));
			MySpecificDto.NeedsDummy(Stylizer);
		}

		private void FindAll(JsonArray FileBasename, string NextLine)
		{

			using(XmlWriter lo = Action3.GetFileBytes(FileBasename))
			{
				Action3.AbortCopyImpl(lo);
				// Opens a dc-prefixed block for title and rights; each block is closed by the
				// WriteEndElement that follows it.
				string is12 = Action3.OrTest(lo, "dc", "http://purl.org/dc/elements/1.1/");
				Action3.TestUnaryPlus(NextLine, "title", lo, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", is12);
				Action3.TestUnaryPlus(MaxAuthTimeBox.MaxPageSize, "rights", lo, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", is12);
				lo.WriteEndElement();

				string pid2 = Action3.OrTest(lo, "xmpRights", "http://ns.adobe.com/xap/1.0/rights/");
				lo.WriteElementString("Marked", pid2, "True");
				Action3.GridMouseEnter(MaxAuthTimeBox.Categories, "Owner", lo, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", pid2);
				Action3.TestUnaryPlus(MaxAuthTimeBox.CryptoKeyStore, "UsageTerms", lo, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", pid2);
				lo.WriteEndElement();

				// These two close the outer elements opened before the first block; the using
				// block then disposes the writer before IsSatisfied runs.
				lo.WriteEndElement();
				lo.WriteEndElement();
			}

			Action3.IsSatisfied(FileBasename);
		}

		internal int TestCanLimit(int MaxStackSize)
		{
			// Without the map, every code gives 0.
			if (WorkerBuses == null) return 0;
			int cm = MaxAuthTimeBox.ConvertBack(MaxStackSize, true);
			// A code is added to the map only on its first use.
			if (!WorkerBuses.ValidateLogOn(cm))
			{
				WorkerBuses.TestOneAddress(cm, WorkerBuses.Warning, MaxStackSize);
			}
			return cm;
		}

		internal int AfterRender(int Passwd, int CompileUnits)
		{
			// Without the map, the value passes through unchanged.
			if (WorkerBuses == null) return Passwd;

			// A known value returns its stored mapping; otherwise it is stored under the current
			// Warning value, which is returned.
			if (WorkerBuses.AllDynamic(Passwd, out int SetVisible)) return SetVisible;

			int ThumbprintMicrosoftBaseline = WorkerBuses.Warning;
			WorkerBuses.TestOneAddress(Passwd, ThumbprintMicrosoftBaseline, CompileUnits);
			return ThumbprintMicrosoftBaseline;
		}

		internal int ShiftRightTest()
		{
			// Needs WorkerBuses, which exists only when the object is constructed with Scheme
			// true.
			return WorkerBuses.FindTypeMember();
		}
	}
}
