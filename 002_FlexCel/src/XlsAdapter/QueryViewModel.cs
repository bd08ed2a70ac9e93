/*
 * Keeps a document's custom properties in two maps that hold the same objects: one keyed by format
 * id and property id, the other by name, ignoring case. FindAs, InsertComments and AsUInt32 add
 * properties, AsUInt32 also deletes them, EvaluateNode finds one by name, and ParseHexNumber
 * writes them in order.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using FlexCel.Core;
#pragma warning disable CA1416   //"This call site is reachable on all platforms"

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Key of the id map. Two keys are equal only when both the format id (compared by ordinal) and
	/// the numeric id match.
	/// </summary>
	internal struct CronCalendar
	{
		public string PackageLength;
		public int NumSizes;

		#region Constructor
		public CronCalendar(string packageLength, int numSizes)
		{
			PackageLength = packageLength;
			NumSizes = numSizes;
		}
		#endregion

		#region Overloads
		public override bool Equals(object data)
		{

			if (!FlxUtils.IsValType(data, out CronCalendar c)) return false;
			return this == c;
		}

		public static bool operator==(CronCalendar idx, CronCalendar idy)
		{
			return (idx.PackageLength == idy.PackageLength && idx.NumSizes == idy.NumSizes);
		}

		public static bool operator!=(CronCalendar charset, CronCalendar a)
		{
			return charset.PackageLength != a.PackageLength || charset.NumSizes != a.NumSizes;
		}

		public override int GetHashCode()
		{
			return FlexCel.Core.HashCombiner.ValidateFloat(new object[]  { PackageLength, NumSizes });
		}
		#endregion
	}

	internal class QueryViewModel
	{
		#region SDK
		/// <summary>
		/// A null name is stored as empty, and an empty format id gets BindText's default. A new
		/// entry with the same id pair or the same name replaces the old one only in that map.
		/// </summary>
		internal void FindAs(string GO_file, string WM_collection, int MO_flags, string FA_exe, TDocumentCustomPropertyType AP_type, string OY_text)
		{
			GO_file ??= "";
			
			WM_collection = BindText(WM_collection);
			TDocumentCustomProperty cbCustomProperty = new TDocumentCustomProperty(GO_file, WM_collection, MO_flags,  FA_exe, AP_type , OY_text);
			CSharpLegacy[new CronCalendar(WM_collection, MO_flags)] = cbCustomProperty;
			FuntionalTest[GO_file] = cbCustomProperty;
		}

		/// <summary>
		/// Works like FindAs, except that one more string goes to the property constructor.
		/// </summary>
		internal void InsertComments(string KW_table, string ZH_type, int IO_object, string TV_site, TDocumentCustomPropertyType VT_desktop, string authNode, string ID_text)
		{
			KW_table ??= "";

			ZH_type = BindText(ZH_type);
			TDocumentCustomProperty cbCustomProperty = new TDocumentCustomProperty(KW_table, ZH_type, IO_object, TV_site, VT_desktop, authNode, ID_text);
			CSharpLegacy[new CronCalendar(ZH_type, IO_object)] = cbCustomProperty;
			FuntionalTest[KW_table] = cbCustomProperty;
		}

		internal void ParseHexNumber(TOpenXmlWriter WE__column)
		{
			int last_pid = -1;
			string last_fid = null;

			foreach (TDocumentCustomProperty cbCustomProp in ReadTrimLock())
			{
				// Blob properties are never written and never take part in the id checks. Because
				// the list is sorted, a repeated id pair could only be found next to its twin.
				if (cbCustomProp.PropType == TDocumentCustomPropertyType.Blob) continue;

				if (cbCustomProp.PId < 2)
				{
					XlsMessages.ThrowException(XlsErr.ErrCustomPropIdInvalid, cbCustomProp.PId, cbCustomProp.Name);
				}

				if (last_pid == cbCustomProp.PId && last_fid == cbCustomProp.FmtId)
				{
					XlsMessages.ThrowException(XlsErr.ErrCustomPropIdRepeated, last_pid);
				}

				last_pid = cbCustomProp.PId;
				last_fid = cbCustomProp.FmtId;

				WE__column.FindNextTool("property", true);
				if(!string.IsNullOrEmpty(cbCustomProp.Name))
					WE__column.LoadBindings("name", cbCustomProp.Name);
				WE__column.WhatIWantToDo("pid", cbCustomProp.PId);
				WE__column.LoadBindings("fmtid", cbCustomProp.FmtId);
				WE__column.LoadBindings("linkTarget", cbCustomProp.LinkTarget);



				// Picks the name of the type element for the value. Unknown reuses the type string
				// stored in the property, and a type not listed here gets no type element.
				switch (cbCustomProp.PropType)
				{
					case TDocumentCustomPropertyType.String:
						WE__column.CachedValues("lpwstr", "vt", true);
						break;

					case TDocumentCustomPropertyType.Double:
						WE__column.CachedValues("r8", "vt", true);
						break;

					case TDocumentCustomPropertyType.Long:
						WE__column.CachedValues("i4", "vt", true);
						break;

					case TDocumentCustomPropertyType.Boolean:
						WE__column.CachedValues("bool", "vt", true);
						break;

					case TDocumentCustomPropertyType.DateTime:
						WE__column.CachedValues("filetime", "vt", true);
						break;

					case TDocumentCustomPropertyType.Unknown:
						WE__column.CachedValues(cbCustomProp.PropTypeStr, "vt", true);
						break;
				}

				WE__column.MapIdMember(cbCustomProp.Value, false);
				WE__column.BothWays();

				WE__column.BothWays();
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Sorts by property id, then by format id using ordinal comparison, so the output does not
		/// depend on dictionary order. For example, (5,"B"), (3,"Z") and (5,"A") come out as 3/Z,
		/// 5/A, 5/B.
		/// </summary>
		private TDocumentCustomProperty[] ReadTrimLock()
		{
			var ret = new TDocumentCustomProperty[CSharpLegacy.Values.Count];
			int i = 0;
			foreach (var v in CSharpLegacy.Values)
			{
				ret[i] = v;
				i++;
			}

			Array.Sort(ret, (TDocumentCustomProperty a, TDocumentCustomProperty b) => {
				int ret = a.PId.CompareTo(b.PId);
				if (ret != 0) return ret;

				return String.CompareOrdinal(a.FmtId, b.FmtId);
			});

			return ret;
		}

		private string BindText(string WO_assembly)
		{
			return string.IsNullOrEmpty(WO_assembly) ? "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}" : WO_assembly;
		}
		#endregion


		#region Internal Properties
		/// <summary>
		/// Returns true as soon as any property that is not a Blob exists, which is the same set
		/// ParseHexNumber writes. An empty map gives false.
		/// </summary>
		internal bool HeaderKeyPress()
		{
			foreach (TDocumentCustomProperty cbCustomProp in CSharpLegacy.Values)
			{
				if (cbCustomProp.PropType == TDocumentCustomPropertyType.Blob) continue;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Names come in the same sorted order that ParseHexNumber uses, and Blob entries are
		/// included.
		/// </summary>
		internal string[] AllChars1()
		{
			TDocumentCustomProperty[] cbCustomProps = ReadTrimLock();

			string[] ret = new string[cbCustomProps.Length];
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = cbCustomProps[i].Name;
			}

			return ret;
		}
		#endregion

		/// <summary>
		/// A miss returns TDocumentCustomProperty.Empty, not null.
		/// </summary>
		internal TDocumentCustomProperty EvaluateNode(string rowLevel)
		{
			rowLevel ??= "";

			if (FuntionalTest.TryGetValue(rowLevel, out TDocumentCustomProperty cbCustomProp))
			{
				return cbCustomProp;
			}

			return TDocumentCustomProperty.Empty;
		}

		/// <summary>
		/// An empty value removes the name and every id entry whose name matches, ignoring case.
		/// Keys are collected first because the map cannot change while it is being enumerated.
		/// </summary>
		internal void AsUInt32(string DX_login, TDocumentCustomPropertyType HD_heading, string GN_style, int LW_object)
		{
			DX_login ??= "";

			if (string.IsNullOrEmpty(GN_style))
			{
				FuntionalTest.Remove(DX_login);
				List<CronCalendar> RI_record = new List<CronCalendar>();
				foreach (TDocumentCustomProperty cbCustomProp in CSharpLegacy.Values)
				{
					if (string.Compare(cbCustomProp.Name, DX_login, StringComparison.OrdinalIgnoreCase) == 0)
					{
						RI_record.Add(new CronCalendar(cbCustomProp.FmtId, cbCustomProp.PId));
					}
				}

				foreach (CronCalendar cVer in RI_record)
				{
					CSharpLegacy.Remove(cVer);
				}
			}
			else
			{
				// The old id entry is dropped only if it still carries this name. The new property
				// always uses the default format id, with LW_object as its id.
				if (FuntionalTest.TryGetValue(DX_login, out TDocumentCustomProperty oldProp) && CSharpLegacy.TryGetValue(new CronCalendar(oldProp.FmtId, oldProp.PId), out TDocumentCustomProperty Stored) && string.Compare(Stored.Name, DX_login, StringComparison.OrdinalIgnoreCase) == 0) CSharpLegacy.Remove(new CronCalendar(oldProp.FmtId, oldProp.PId));
				TDocumentCustomProperty cbCustomProperty = new TDocumentCustomProperty(DX_login, BindText(null), LW_object, null, HD_heading, GN_style);
				FuntionalTest[DX_login] = cbCustomProperty;
				CSharpLegacy[new CronCalendar(BindText(null), LW_object)] = cbCustomProperty;
			}
		}


		private readonly Dictionary<CronCalendar, TDocumentCustomProperty> CSharpLegacy = new Dictionary<CronCalendar, TDocumentCustomProperty>();
		/// <summary>
		/// Names are compared by ordinal and ignoring case, so "Title" and "TITLE" share one entry.
		/// </summary>
		private readonly Dictionary<string, TDocumentCustomProperty> FuntionalTest = new Dictionary<string, TDocumentCustomProperty>(StringComparer.OrdinalIgnoreCase);



	}
}
#pragma warning restore CA1416   //"This call site is reachable on all platforms"
