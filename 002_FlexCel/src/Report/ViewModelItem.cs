/*
 * Describes removing parts of a sheet relative to a base position. CloudTable carries a row and
 * column offset plus size and two extra numbers. Each GuidSerializer subclass deletes a range
 * built from its stored start plus those offsets, then updates the People context and lowers one
 * of its counters. SampleSignaler deletes a one-row span across columns with ShiftRangeDown,
 * ActionGroups a one-column span across rows with ShiftRangeRight, and ScriptPipeline collects
 * such objects in insertion order.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class CloudTable
	{
		internal int Indexers;
		internal int ElementMap;
		internal int IsValid;
		internal int DeclaringType;
		internal int GetByOID;
		internal int OneToOne;

		internal CloudTable( int row, int column, int width, int height, int filter, int data )
		{
			Indexers = row;
			ElementMap = column;
			IsValid = width;
			DeclaringType = height;
			GetByOID = filter;
			OneToOne = data;
		}
	}

	internal class SampleSignaler: GuidSerializer
	{
		internal int XmlnsProperty;

		internal SampleSignaler(int row, int column, int columns)
			:base(Authorize.NumExecutions, row, column)
		{    
			XmlnsProperty = columns;
		}

		internal override void SchedulePurge(FlexCel.Core.ExcelFile SaveOperation, CloudTable CallerSite, People Context)
		{
			// One row high: row FloatProperty plus Indexers, columns PaidDate plus ElementMap
			// through XmlnsProperty plus ElementMap; e.g. FloatProperty 2 and Indexers 10 give row
			// 12.
			SaveOperation.DeleteRange(new FlexCel.Core.TXlsCellRange(FloatProperty + CallerSite.Indexers, PaidDate + CallerSite.ElementMap, FloatProperty + CallerSite.Indexers,  XmlnsProperty + CallerSite.ElementMap), FlexCel.Core.TFlxInsertMode.ShiftRangeDown);
			Context.ApplyModifiers(-1, PaidDate + CallerSite.ElementMap, XmlnsProperty + CallerSite.ElementMap, CallerSite.ElementMap);

			Context.WExtra--;
		}
	}

	internal class ActionGroups: GuidSerializer
	{
		internal int IsLifted;

		internal ActionGroups(int row, int column, int Rows)
			:base(Authorize.AddMethod, column, row)
		{   
			IsLifted = Rows;
		}

		internal override void SchedulePurge(FlexCel.Core.ExcelFile ExecStr, CloudTable vpr, People Context)
		{
			// One column wide: column PaidDate plus ElementMap, rows FloatProperty plus Indexers
			// through IsLifted plus Indexers.
			ExecStr.DeleteRange(new FlexCel.Core.TXlsCellRange(FloatProperty + vpr.Indexers, PaidDate + vpr.ElementMap, IsLifted + vpr.Indexers,  PaidDate + vpr.ElementMap), FlexCel.Core.TFlxInsertMode.ShiftRangeRight);
			Context.SetLabel(-1, FloatProperty + vpr.Indexers, IsLifted + vpr.Indexers, vpr.Indexers);

			Context.UselessOption1--;
		}
	}

	/// <summary>
	/// Contains a list of GuidSerializer objects, so successive data bands can be guarded.
	/// </summary>
	internal class ScriptPipeline
	{
		private List<GuidSerializer> Directsignal;

		internal ScriptPipeline()
		{
			Directsignal = new List<GuidSerializer>();
		}

		internal void GetBaseImage(GuidSerializer value)
		{
			Directsignal.Add(value);
		}

		internal int AccessorSecond
		{
			get
			{
				return Directsignal.Count;
			}
		}

		
		internal GuidSerializer this[int index]
		{
			get
			{
				return Directsignal[index];
			}
			
		}
	}

}
