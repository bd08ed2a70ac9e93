/*
 * Wraps a report data table and applies an optional filter or DISTINCT(...) clause once, in the
 * constructor, while tracking whether this instance owns the resulting table. AddValues replaces
 * the incoming table with a filtered or distinct one and disposes any replaced table it owned. The
 * constructor then picks one of two keys depending on whether the distinct form was used.
 * AddEntities later resolves the table by name through the ConstantCast scope chain (ToLanguage)
 * before building an XunitHelper. GetModuleKind releases the table, disposing it only when owned.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region CustomLanguage
	internal class CustomLanguage
	{
		#region Private fields
		[Borrower]
		private VirtualDataTable Correct;
		private readonly string SharedKey;
		private readonly bool UserUpdated;
		private readonly bool IsExpanded;
		private readonly MemberRefTable Antialias;
		#endregion

		#region constructors
		internal CustomLanguage(string TravelTime, VirtualDataTable COMPLETED, string BoolProperty, string IsZero, string PROMPT, bool BusinessPhones, bool AllLanguages, MemberRefTable Questions)
		{
			bool WasFiltered;
			// AddValues can swap COMPLETED for a new table and then sets BusinessPhones to true,
			// so UserUpdated records ownership of the table actually kept.
			AddValues(ref COMPLETED, BoolProperty, ref BusinessPhones, TravelTime, out WasFiltered);
			Correct = COMPLETED;
			// WasFiltered is set only by the DISTINCT(...) branch, which selects PROMPT; every
			// other case selects IsZero.
			SharedKey = WasFiltered? PROMPT: IsZero;
			UserUpdated = BusinessPhones;
			IsExpanded = AllLanguages;
			Antialias = Questions;
		}
		#endregion

		#region private methods

		internal XunitHelper AddEntities(ConstantCast Serializers, GeneralAdorner OnceProperties, GeneralAdorner IsUserDefined)
		{
			VirtualDataTable vdt = ToLanguage(Serializers, this.IdentityInsert, this.Correct);
			return new XunitHelper(vdt.TableName, vdt, OnceProperties, IsUserDefined, Serializers, SharedKey, Antialias);			
		}

		/// <summary>
		/// Walks from Param2 outward through FriendlyDate and returns the first non-null table a
		/// scope's Packages gives for the name. If no scope supplies one, or Param2 is null,
		/// TypeParsers comes back unchanged.
		/// </summary>
		internal static VirtualDataTable ToLanguage(ConstantCast Param2, string NewImageWidth, VirtualDataTable TypeParsers)
		{
            for (var scope = Param2; scope != null; scope = scope.FriendlyDate)
            {
                if (scope.Packages != null)
                {
                    VirtualDataTable vdt = scope.Packages.BitCount(NewImageWidth, TypeParsers);
                    if (vdt != null) return vdt;
                }
            }
			return TypeParsers;
		}

		internal string MeetingInfo
		{
			get {return SharedKey;}
		}

		public string IdentityInsert
		{
			get {return Correct.TableName;}
		}

		public VirtualDataTable SpaRoom3
		{
			get {return Correct;}
			set {Correct = value;}
		}

		/// <summary>
		/// Three cases. A null or blank filter only re-creates the table when its name differs from
		/// RequestCount. "DISTINCT(cols)" builds distinct rows on the listed columns. Any other
		/// text goes to FilterData as the filter. Whenever a new table replaces the old one, the
		/// old one is disposed only if Histogram marked it as owned, and Histogram then becomes
		/// true.
		/// </summary>
		private static void AddValues(ref VirtualDataTable AuthType, string QualifiedName, ref bool Histogram, string RequestCount, out bool AllowDropOrder)
		{
			AllowDropOrder = false;

			if (QualifiedName != null) {QualifiedName = QualifiedName.Trim();}
			if (string.IsNullOrEmpty(QualifiedName))
			{
				// When the names already match, the table and its ownership flag stay as they
				// were.
				if (AuthType.TableName != RequestCount)
				{
					VirtualDataTable temp = AuthType.FilterData(RequestCount, null);
					if (AuthType != null && Histogram) {AuthType.Dispose();};
					AuthType = temp;
					Histogram = true;
				}
				return;
			}

			int p = QualifiedName.IndexOf(ReportTag.StrOpenParen);

            // The keyword before the parenthesis is trimmed and compared case-insensitively, and
            // the parenthesis must sit at index 3 or later; for example, "Distinct(A)" has p = 8.
            if (p > 2 && String.Equals(QualifiedName.Substring(0, p).Trim(), ReportTag.ConfigTag(ConfigTagEnum.Distinct), StringComparison.OrdinalIgnoreCase))
            {
                if (QualifiedName[QualifiedName.Length - 1] != ReportTag.StrCloseParen) FlxMessages.ThrowException(FlxErr.ErrInvalidFilterParen, QualifiedName);
                // Substring(p + 1, Length - p - 2) takes exactly the text between the open
                // parenthesis and the final close parenthesis.
                VirtualDataTable temp = AuthType.GetDistinct(RequestCount, SetTitle(AuthType, QualifiedName.Substring(p + 1, QualifiedName.Length - p - 2)));
                if (AuthType != null && Histogram) { AuthType.Dispose(); };
                AuthType = temp;
                Histogram = true;
                AllowDropOrder = true;
                return;
            }

			VirtualDataTable finalVDT = AuthType.FilterData(RequestCount, QualifiedName);
			if (AuthType != null && Histogram) {AuthType.Dispose();};
			AuthType = finalVDT;
			Histogram = true;

		}
		
		/// <summary>
		/// Turns a delimited column list into column indexes with GetColumn and throws on a blank
		/// list or on any name that is not found. The first loop counts delimiters, and n
		/// delimiters give n + 1 names. With two delimiters, for example, cols has 3 slots: the
		/// loop fills the first two, and the text after the last delimiter fills the third.
		/// </summary>
		private static int[] SetTitle(VirtualDataTable PrimaryKeySql, string TheBool1)
		{
			if (TheBool1.Trim().Length == 0) FlxMessages.ThrowException(FlxErr.ErrInvalidDistinctParams);
			int p = 0;
			int desiredIndex = 0;
			do
			{
				p = TheBool1.IndexOf(ReportTag.ParamDelim, p);
				if (p > 0) {desiredIndex++; p++;}
			} while (p > 0);	
		
			p = 0;
			int lastP = 0;
			int[] cols = new int[desiredIndex + 1];
			for (int i = 0; i < desiredIndex; i++)
			{
				p = TheBool1.IndexOf(ReportTag.ParamDelim, lastP);	
				cols[i] = PrimaryKeySql.GetColumn(TheBool1.Substring(lastP, p-lastP).Trim());
				if (cols[i] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, TheBool1.Substring(lastP, p-lastP).Trim(), PrimaryKeySql.TableName);
				if (i < desiredIndex) {lastP = p + 1;}
			}
			cols[desiredIndex] = PrimaryKeySql.GetColumn(TheBool1.Substring(lastP).Trim());
			if (cols[desiredIndex] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, TheBool1.Substring(lastP).Trim(), PrimaryKeySql.TableName);

			return cols;
			
		}
	
		/// <summary>
		/// The table is disposed only when owned, but the reference is cleared in every case, so
		/// IdentityInsert would throw after this call.
		/// </summary>
		public void GetModuleKind()
		{
			if (this.Correct != null && this.UserUpdated) {Correct.Dispose();}
			this.Correct = null;
		}

		public bool IndexLocals
		{get{return this.IsExpanded;}}

		public bool DECREASING
		{get{return this.UserUpdated;}}

		#endregion
	}
	#endregion
}
