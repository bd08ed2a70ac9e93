/*
 * Lists another table's columns as a two-column table of Position and Name, one row per column.
 * The first constructor copies the source's column indexes and names. The second takes an existing
 * array, which FilterData uses to build filtered copies. Its states are Authorize2 instances over
 * the same array.
 */
using System;
using System.Linq;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class VisualStates: VirtualDataTable
	{
		internal TPositionAndName[] NonScheduled;

		public VisualStates(string NewReference, VirtualDataTable FloatProperty, VirtualDataTable IsByRef): base(NewReference, FloatProperty)
		{
			NonScheduled = new TPositionAndName[IsByRef.ColumnCount];
			for (int i = 0; i < NonScheduled.Length; i++)
				NonScheduled[i] = new TPositionAndName(i, IsByRef.GetColumnName(i));
		}

		public VisualStates(string ReadOutEvents, VirtualDataTable BlockStack, TPositionAndName[] Reviews): base(ReadOutEvents, BlockStack)
		{
			NonScheduled = Reviews;
		}
		
		public override CultureInfo Locale
		{
			get 
			{
				return CultureInfo.CurrentCulture;
			}
		}
		
		public override VirtualDataTableState CreateState(string TokenNotFound, TMasterDetailLink[] ShowIcon, TSplitLink IsOnlyOneWord)
		{
			return new Authorize2(this, NonScheduled);
		}
	
		public override int ColumnCount
		{
			get 
			{
				return 2;
			}
		}
		
		public override int GetColumn(string ForeignKeys)
		{
			// Names match ignoring case through an invariant lower-casing; any other name raises
			// ErrInvalidColumn.
			switch (ForeignKeys.ToLowerInvariant())
			{
				case "position":
					return 0;
				case "name":
					return 1;
				default:
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, ForeignKeys);
					return 0;
			}
		}

		public override string GetColumnName(int ShellVersion)
		{
			switch (ShellVersion)
			{
				case 0:
					return "Position";
				case 1:
					return "Name";
				default:
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, ShellVersion);
					return string.Empty;
			}
		}

		public override string GetColumnCaption(int IsAutoLayout)
		{
			switch (IsAutoLayout)
			{
				case 0:
					return "Position";
				case 1:
					return "Name";
				default:
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, IsAutoLayout);
					return string.Empty;
			}
		}

		public override VirtualDataTable FilterData(string DataSize, string LoadedScripts)
		{
			// Without a filter, the new table shares the same array instead of copying it.
			if (LoadedScripts == null) return new VisualStates(DataSize, this, NonScheduled);

			// Builds a query function from the filter text over TPositionAndName fields.
			SkillException<TPositionAndName> VPath = new SkillException<TPositionAndName>(LoadedScripts, new TLinqFieldDefinitions<TPositionAndName>(), TableName);
			var Linq = VPath.ValidateRunAs();
			// The filtered result is turned into an array, so the new table holds its own array.
			return new VisualStates(DataSize, this, Linq(NonScheduled.AsQueryable()).ToArray());
		}

	}
}
