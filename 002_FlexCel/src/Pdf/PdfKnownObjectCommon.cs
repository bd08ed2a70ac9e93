/*
 * Defines an abstract PDF object that is compared and hashed by a type number and two optional
 * double arrays, a type-3 subclass that also holds child objects and two more arrays, and a static
 * helper that totals text widths with pair kerning. MoveCaretDown1 writes an object in a fixed
 * order. It first makes sure the object has a number, then writes the type and any Domain/Range
 * arrays, then the GetCurrentUser hook, then RecordedEvent.AddWorkspace, then the OutputTypes
 * hook. The subclass writes its children as references, numbering any child that has no number
 * yet.
 */
using System;
using System.Text;

namespace FlexCel.Pdf
{	
	#region PdfKnowObject
	internal abstract class WindowCommands: IComparable
	{
		/// <summary>
		/// Forces compare the objects by the correct type.
		/// </summary>
		public virtual int CompareTo(object Passwd)
		{
			// Null or a non-WindowCommands argument returns 1, so this object sorts after it.
			WindowCommands c = Passwd as WindowCommands;
			if (c == null) return 1;

			// Only the type number and the two arrays are compared, never WordBorder, so objects
			// with different assigned numbers can still compare equal.
			int val = PlainText.CompareTo(c.PlainText);
			if (val != 0) return val;

			val = FlexCel.Core.BadJob1.IsBaseClass(IsKeywordRole, c.IsKeywordRole);
			if (val != 0) return val;

			val = FlexCel.Core.BadJob1.IsBaseClass(Paths, c.Paths);
			if (val != 0) return val;

			return 0;
		}

		public override bool Equals(object Between)
		{
			// Equality is CompareTo returning 0, which matches GetHashCode combining the same
			// three fields.
			return CompareTo(Between) == 0;
		}


		protected static int AutoDetect(double[] InvalidScheme)
		{
			// Null and an empty array both hash to 0: with Length 0 the loop never runs.
			if (InvalidScheme == null) return 0;
			int Result = InvalidScheme.Length;
			// unchecked lets the running Result*31 wrap on overflow instead of throwing.
			foreach (double d in InvalidScheme) Result = unchecked(Result * 31 + d.GetHashCode());
			return Result;
		}

		public override int GetHashCode()
		{
			return FlexCel.Core.NoOpJob.AddPInvokeInfo(new int[] {PlainText.GetHashCode(), AutoDetect(IsKeywordRole), AutoDetect(Paths)});
		}

		protected readonly int PlainText;
		/// <summary>
		/// Zero means no object number has been assigned yet; IsValidName fills it.
		/// </summary>
		public int WordBorder;
		protected double[] IsKeywordRole;
		protected double[] Paths;

		public void MoveCaretDown1(SimpleSource Confidence, LineCurveTool DumbName, bool SelectLambda)
		{
			// The number must exist before SnToolTask.Distinct receives WordBorder.
			IsValidName(DumbName);
			SnToolTask.Distinct(DumbName, Confidence, WordBorder);
			RecordedEvent.ReadInt64(Confidence);
			RecordedEvent.StartScript(Confidence, TPdfToken.FunctionTypeName, PlainText);
			// The Domain and Range entries are written only when their arrays are non-null.
			if (IsKeywordRole != null)
				RecordedEvent.TestSetup(Confidence, TPdfToken.DomainName, LoggedEndpoint.TestBlobSAS(IsKeywordRole, true));

			if (Paths != null)
				RecordedEvent.TestSetup(Confidence, TPdfToken.RangeName, LoggedEndpoint.TestBlobSAS(Paths, true));

			GetCurrentUser(Confidence, DumbName, SelectLambda);

			RecordedEvent.AddWorkspace(Confidence);

			OutputTypes(Confidence, DumbName, SelectLambda);

			SnToolTask.GetImageBytes(Confidence);
		}

		/// <summary>
		/// ShowIcon becomes the value written as FunctionType; the arrays are stored as the
		/// references passed in.
		/// </summary>
		protected WindowCommands(int ShowIcon, double[] Adress, double[] LockTime)
		{
			PlainText = ShowIcon;
			IsKeywordRole = Adress;
			Paths = LockTime;
		}

		protected abstract void GetCurrentUser(SimpleSource OptionSet, LineCurveTool Postcode, bool VisualElement);

		protected virtual void OutputTypes(SimpleSource HasAwait, LineCurveTool SerializerType, bool IsLaunchingNew)
		{
		}

		internal void IsValidName(LineCurveTool IsWildcard)
		{
			// A number is assigned only once, so later calls keep the first one.
			if (WordBorder == 0)
				WordBorder = IsWildcard.ReleaseAll();
		}
	}
		
	#endregion

	#region PdfObjectArray

	/// <summary>
	/// Type-3 object that holds child objects plus bounds and encode arrays, all of which take part
	/// in comparison and hashing.
	/// </summary>
	internal class MakeRefExpr : WindowCommands
	{
		private WindowCommands[] GetField;
		private double[] EndPoints;
		private double[] Program;
	
		internal MakeRefExpr(double[] CustomerName, double[] AccelGroup, WindowCommands[] AppContainer, double[] IsEndElement, double[] Library)
			: base(3, CustomerName, AccelGroup)
		{
			GetField = AppContainer;
			EndPoints = IsEndElement;
			Program = Library;
		}

		/// <summary>
		/// Forces compare the objects by the correct type.
		/// </summary>
		public override int CompareTo(object TenantType)
		{
			int val = base.CompareTo(TenantType);
			if (val != 0) return val;

			MakeRefExpr a = TenantType as MakeRefExpr;

			// Children are compared by count first, then element by element, then the bounds and
			// encode arrays.
			val = GetField.Length.CompareTo(a.GetField.Length);
			if (val != 0) return val;

			for (int i = 0; i < GetField.Length; i++)
			{
				val = GetField[i].CompareTo(a.GetField[i]);
				if (val != 0) return val;
			}

			val = FlexCel.Core.BadJob1.IsBaseClass(EndPoints, a.EndPoints);
			if (val != 0) return val;

			val = FlexCel.Core.BadJob1.IsBaseClass(Program, a.Program);
			return val;
		}

		public override int GetHashCode()
		{
			int SubHash = GetField.Length;
			// Child hashes are folded with the same times-31 scheme AutoDetect uses for doubles.
			foreach (WindowCommands f in GetField) SubHash = unchecked(SubHash * 31 + f.GetHashCode());
			return FlexCel.Core.NoOpJob.AddPInvokeInfo(new int[] {PlainText, WindowCommands.AutoDetect(IsKeywordRole), WindowCommands.AutoDetect(Paths), SubHash, WindowCommands.AutoDetect(EndPoints), WindowCommands.AutoDetect(Program)});
		}


		protected override void GetCurrentUser(SimpleSource Browser, LineCurveTool OriginalObject, bool LetKeyword)
		{
			// Functions gets the open-array token, each child's reference text followed by a
			// space, then the close-array token.
			RecordedEvent.TestSetup(Browser, TPdfToken.FunctionsName, ThingService.ScrollToLine(TPdfToken.OpenArray) + AsPost(Browser, OriginalObject) + ThingService.ScrollToLine(TPdfToken.CloseArray));
			RecordedEvent.TestSetup(Browser, TPdfToken.BoundsName, LoggedEndpoint.TestBlobSAS(EndPoints,true));
			RecordedEvent.TestSetup(Browser, TPdfToken.EncodeName, LoggedEndpoint.TestBlobSAS(Program,true));
		}

		private string AsPost(SimpleSource Normal, LineCurveTool PrivateBinPath)
		{
			StringBuilder sb = new StringBuilder(GetField.Length * 10);
			foreach (WindowCommands obj in GetField)
			{
				// A child without a number gets one here, so its reference is valid before the
				// child itself is written.
				obj.IsValidName(PrivateBinPath);
				sb.Append(SnToolTask.ChangeLinePart(obj.WordBorder));
				sb.Append(" ");
			}
			return sb.ToString();
		}
	}
	#endregion

	#region PdfPageInfo
	internal static class BitAccess
	{
		public static uint Install(long Evaluated, long Bundles)
		{
			// Packs a pair of codes into one key, e.g. 65 and 86 give 65*65536+86 = 4259926; keys
			// stay distinct only while both values fit in 16 bits.
			return ((uint)Evaluated << 16) + (uint)Bundles;
		}

		public static int GetIntProperty(int EndRegexType, int[] Information)
		{
			// Out-of-range indexes are clamped: index 10 on a length-3 array reads element 2, and
			// a negative index reads element 0. On an empty array the index ends at 0 and the
			// method returns 0.
			if (EndRegexType >= Information.Length)
				EndRegexType = Information.Length - 1;

			if (EndRegexType < 0)
				EndRegexType = 0;

			if (EndRegexType >= Information.Length)
				return 0;
			
			return Information[EndRegexType];
		}

		/// <summary>
		/// Widths are scaled by 1000/FullPath, so a width of 1024 with FullPath 2048 adds 500.
		/// Entries flagged in InLock add no width. The pair kerning is added only when both
		/// CreatedAt and NumPages allow it.
		/// </summary>
		public static double InvokeOnError(int[] Decimal2, bool CreatedAt, int[] FirstExtent, IndexOrder NumPages, double FullPath, bool[] InLock)
		{
			double MinWidth = 0;
			if (Decimal2.Length == 0) return MinWidth;

			int PreviousLeft = Decimal2[0];
			if (!InLock[0])
				MinWidth += GetIntProperty(PreviousLeft, FirstExtent) * 1000.0 / FullPath;

			for (int i = 1; i < Decimal2.Length; i++)
			{
				int CurrentRight = Decimal2[i];
				double Flips = 0.0;

				uint CharCode = Install(PreviousLeft, CurrentRight);
				if (CreatedAt && NumPages != null && NumPages.ContainsKey(CharCode))
					Flips = NumPages[CharCode] * 1000.0 / FullPath;

				if (!InLock[i])
					MinWidth += GetIntProperty(CurrentRight, FirstExtent) * 1000.0 / FullPath + Flips;
				// PreviousLeft advances even past skipped entries, so a kerning pair can span a
				// skipped code.
				PreviousLeft = CurrentRight;
			}
			return MinWidth;
		}
	}
	#endregion
}
