using System;
using FlexCel.Core;

#if (MONOTOUCH)
using Color = MonoTouch.UIKit.UIColor;
using Font = MonoTouch.UIKit.UIFont;
using Image = MonoTouch.UIKit.UIImage;
using MonoTouch.UIKit;
using MonoTouch.Foundation;
using MonoTouch.ObjCRuntime;

#elif (MONODROID)
using Color = Android.Graphics.Color;
using Image = Android.Graphics.Bitmap;
#endif

namespace FlexCel.Report
{
	#region Birthdate

	internal class Birthdate: ContinueKind
	{
		private bool ThePredicate;

		internal Birthdate(TOneCellValue query, TRichString profileServer, TRichString connectionTimeOut, AnnualCalendar inSession, FlexCelReport dataRepository, ExpandoAddress hidden): base(profileServer.ToString(), TValueType.Defined, -1)
		{
			System.Collections.Generic.List<TRichString> parameters = new System.Collections.Generic.List<TRichString>();
			string chunk = profileServer.ToString();

			TableCommand.WrapException(profileServer, connectionTimeOut, parameters);

			if (parameters.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, chunk);
			if (parameters.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, chunk);

			bool globalDefinecd = true;
			if (parameters.Count >= 2)
			{
				string iL = GotoRemoval.WriteFlyweight(parameters[1]);
				if (string.Equals(iL, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase))
				{
					globalDefinecd = true;
				}
				else if (string.Equals(iL, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase))
				{
					globalDefinecd = false;
				}
				else FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, iL, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
			}

			ThePredicate = EscapeTest(GotoRemoval.WriteFlyweight(parameters[0]), globalDefinecd, inSession, dataRepository, hidden);
		}

		protected override void EnumEvents(int env, int dontDispose, int logContextProperties, int gIndex, XmlPIMapping sandbox)
		{
			sandbox.Renderer = DoNothing;
			sandbox.Entries = ThePredicate;
		}


		private static bool EscapeTest(string aCC, bool Type1, AnnualCalendar btnsAsc, FlexCelReport t2li, ExpandoAddress debug)
		{
			if (aCC.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0) //No conn.field
			{
				string colName = aCC;
				int pos = colName.IndexOf(ReportTag.ParamDelim);
				colName = pos < 0 ? colName : colName.Substring(0, pos);
				ColorPair active = null;
				if (t2li != null) active = t2li.Waiting;
				AttributesBag SaveOriginal = null;
				if (t2li != null) SaveOriginal = t2li.CanBeReused;
				PlaceGeoJson Sb = null;
				if (t2li != null) Sb = t2li.Writable;

				//check parameters
				if (btnsAsc.Deserializer != null && btnsAsc.Deserializer.ContainsKey(colName)) return true;
				if (SaveOriginal != null && SaveOriginal.ContainsKey(colName)) return true;
				//check builtin fields
				if (active != null && active.ContainsKey(colName)) return true;
				if (Sb != null && Sb.ContainsKey(colName)) return true;

				return false;
			}
			return AddToken(aCC, Type1, debug, t2li);
		}

		private static bool AddToken(string foreignKeysSql, bool propertyName, ExpandoAddress className, FlexCelReport techs)
		{
			ExpandoAddress ds = className;
			int pos = foreignKeysSql.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
			if (pos < 0) return false;

			string cName = foreignKeysSql.Substring(0, pos);
			string fName = foreignKeysSql.Substring(pos + 1);

			int pos2 = fName.IndexOf(ReportTag.ParamDelim);

			string propName = pos2 < 0 ? fName : fName.Substring(0, pos2);

			int column = -1;

			if (propertyName)
			{
				DbUtil Conn = HttpsRequest(cName, techs);
				if (Conn == null) return false;
				column = Conn.IsBound.GetColumn(propName);
			}
			else
			{
				while (ds != null && !string.Equals(ds.SearchTerm, cName, StringComparison.CurrentCultureIgnoreCase))
				{
					ds = ds.ArrayRank;
				}

				if (ds == null || ds.ExpectedUser == null) return false;
				column = ds.ExpectedUser.GetConverter(propName);
			}

			//Special internal fields
			if (string.Equals(propName, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(propName, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(propName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(propName, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;

			return column >= 0;
		}

		private static DbUtil HttpsRequest(string pkAssembly, FlexCelReport currency)
		{
			if (currency == null) return null;
			return currency.TestBsonDouble(pkAssembly);
		}

	}
		#endregion
	}
