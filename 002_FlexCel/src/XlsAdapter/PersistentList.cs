using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	//************************************************************
	/// <summary>
	/// One sheet of a workbook, as the sheet list (<see cref="InstallCommand"/>) holds it: its
	/// bounds (begin and end records, kept by <see cref="ArraySeq_sbyte"/>), its options, columns,
	/// cells, drawing, notes, protection and page setup. Worksheets and dialog sheets are
	/// <see cref="ClassD"/>, macro sheets <see cref="CustomStore"/>, and sheets of other kinds
	/// <see cref="ModuleReader"/>.
	/// </summary>
	internal abstract class PersistentList : ArraySeq_sbyte
	//************************************************************
	{
		#region Parts
		/// <summary>
		/// The workbook data this sheet belongs to.
		/// </summary>
		internal IndexOrder OpenId11;

		/// <summary>
		/// The identifier of this sheet; it does not change while the sheet lives, and the sheet
		/// list finds a sheet by it.
		/// </summary>
		internal readonly Guid IsControl;

		/// <summary>The sheet options (dialog flag, outline and sync settings).</summary>
		internal HostBase DefaultUser;
		/// <summary>The column list: widths, formats and options of the columns.</summary>
		internal EmptyExpr LocalId;
		/// <summary>The cells and rows of the sheet.</summary>
		internal DtoType FindContact;
		/// <summary>The chart records of the sheet (a chart sheet's chart; empty for other kinds).</summary>
		internal RuntimeOS TokenMissing;
		/// <summary>The objects of the sheet (images, shapes, comments' boxes, controls).</summary>
		internal ManProcSymMips NonceLock;
		/// <summary>The images of the page headers and footers.</summary>
		internal ManProcSymMips EventUpdated;
		/// <summary>The notes (comments) of the sheet.</summary>
		internal TimedLock PARAMS;
		/// <summary>The protection of the sheet.</summary>
		internal SQLiteDelegate AllToDoItems;
		/// <summary>The page setup (margins, centering, printer settings).</summary>
		internal VenueResponse RouteTries;
		/// <summary>The sheet's publish and calculation options, when the file has them.</summary>
		internal ParseMaster XmlOpenTag;
		/// <summary>The sheet's background image, or null.</summary>
		internal TaskCheckpoint BadPipe;

		/// <summary>The slicers, timelines and other extension lists of the sheet.</summary>
		internal List<string> d6d10ea9b03604cda975ed62e5834922b;
		internal List<string> qb43d4b32581d4c049af3d75133686458;
		internal List<string> WindowTitle;
		internal List<string> SimpleCharacters;

		/// <summary>The unique ids of the sheet's revisions, as read.</summary>
		internal List<RouteResponses> TryingToNotify;
		#endregion

		#region Bounds
		/// <summary>
		/// The record that opens the sheet (the same as <see cref="ArraySeq_sbyte.Source"/>).
		/// </summary>
		internal SQLite3 apiType
		{
			get { return Source; }
			set { Source = value; }
		}

		/// <summary>
		/// The record that closes the sheet (the same as <see cref="ArraySeq_sbyte.TableKeywords"/>).
		/// </summary>
		internal CookieParser secPathSegment
		{
			get { return TableKeywords; }
			set { TableKeywords = value; }
		}
		#endregion

		#region Creation
		/// <summary>
		/// Builds the parts of a sheet. When isCopy and isClone are both true only the workbook and
		/// the id are set, and the caller fills every part. When only isCopy is true, the options
		/// and the column list stay null here, for the caller to hand over; the parts built from them
		/// are made afterwards by the caller too.
		/// </summary>
		internal PersistentList(IndexOrder parent, bool isCopy, bool isClone, Guid id, bool isMacro)
		{
			IsControl = id;
			OpenId11 = parent;
			if (isCopy && isClone) return;

			if (!isCopy)
			{
				DefaultUser = new HostBase();
			}
			// Made before the cells, which take it in their constructor.
			LocalId = new EmptyExpr(parent, false);
			FindContact = new DtoType(parent, LocalId, DefaultUser, isMacro);
			TokenMissing = new RuntimeOS(parent);
			NonceLock = new ManProcSymMips();
			EventUpdated = new ManProcSymMips();
			PARAMS = new TimedLock();
			if (!isCopy)
			{
				AllToDoItems = new SQLiteDelegate();
				RouteTries = new VenueResponse();
			}

			d6d10ea9b03604cda975ed62e5834922b = new List<string>();
			qb43d4b32581d4c049af3d75133686458 = new List<string>();
			WindowTitle = new List<string>();
			SimpleCharacters = new List<string>();
			TryingToNotify = new List<RouteResponses>();
		}

		/// <summary>
		/// Makes a new, empty sheet of the same kind as this one.
		/// </summary>
		protected abstract PersistentList OnMouseClick(IndexOrder parent, bool background, bool formula, Guid localUri);
		#endregion

		#region Sheet type
		/// <summary>
		/// The kind of this sheet (worksheet, dialog, chart, macro or other).
		/// </summary>
		internal abstract TSheetType SubPath { get; }

		/// <summary>The kind of this sheet, under the name the workbook reads it by.</summary>
		internal TSheetType _sheetType => SubPath;
		/// <summary>The kind of this sheet, under the name the xlsx writer reads it by.</summary>
		internal TSheetType ybd5d52be74d44e0a9df1657eb8501f85 => SubPath;
		/// <summary>The kind of this sheet, under the name the page-setup writer reads it by.</summary>
		internal TSheetType WriteOnce => SubPath;

		/// <summary>
		/// Off for this base class, and setting it changes nothing; macro sheets keep the value they
		/// are given.
		/// </summary>
		internal virtual bool IsIgnoreable
		{
			get { return false; }
			set { }
		}
		#endregion

		#region Default values
		/// <summary>
		/// Gives the sheet the records it needs and did not read: the begin record for its kind,
		/// the end record and the required sheet options. Records read from a file are kept.
		/// Derived sheet kinds can add their own defaults.
		/// </summary>
		internal virtual void MatchFor()
		{
			if (Source == null) Source = SQLite3.EnumeratorTest(SubPath);
			if (TableKeywords == null) TableKeywords = new CookieParser();
			if (DefaultUser != null) DefaultUser.WriteMembers();
		}
		#endregion
	}
}
