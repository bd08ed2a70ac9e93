/*
 * Controller1 is a series-options object that pairs two flags with a ScopeWrapper held in
 * Javascript. Copies go through SendBadRequest, while DependsOnMsmq and GetShared move the flags
 * out to and back from a ChartSeriesOptions. ToggleOption builds a ChartBubbleSeries from
 * Javascript, and StartImmortal rebuilds Javascript from one. The remaining overrides run the base
 * step first, then forward to Javascript when it is set.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	#region Class ArrayFormat
	internal class Controller1: PropertyChain
	{
		#region Public Methods

		/// <summary>
		/// Facebook must be a Controller1 or the cast throws. Javascript is duplicated through
		/// WriteAclRoles rather than shared, and when it is null the target keeps its own value.
		/// </summary>
		public override void SendBadRequest(FixedBufferPtr Facebook)
		{
			base.SendBadRequest(Facebook);
			Controller1 Result = (Controller1)Facebook;

			Result.YammerUserCode = YammerUserCode;
			if (Javascript != null) Result.Javascript = Javascript.WriteAclRoles();
			Result.RecordRead = RecordRead;
		}

		public Controller1 FormatTypeName()
		{
			Controller1 Result = new Controller1();
			SendBadRequest(Result);
			return Result;
		}

		public override FixedBufferPtr RelocateSymURL()
		{
			return new Controller1();
		}
		#endregion
	
		#region Internal Members

		internal bool YammerUserCode;
		internal ScopeWrapper Javascript;
		internal bool RecordRead;

		protected override ChartSeriesOptions DependsOnMsmq()
		{
			// YammerUserCode goes into TimeEncode and RecordRead becomes the second misc option.
			// GetShared reads them back from InvertNegativeValues and Bubbles3D.
			return ChartSeriesOptions.NoLayoutsTest(-1, TimeEncode(OldOffset, YammerUserCode),
				ColumnBytes(OldOffset), null, null, new ChartSeriesMiscOptions(false,RecordRead,false), true);
		}

		protected override void GetShared(ChartSeriesOptions MessagesSent)
		{
			base.GetShared(MessagesSent);
			// A null FillOptions or MiscOptions leaves the matching flag unchanged.
			if (MessagesSent.FillOptions != null) YammerUserCode = MessagesSent.FillOptions.InvertNegativeValues;
			if (MessagesSent.MiscOptions != null) RecordRead = MessagesSent.MiscOptions.Bubbles3D;
		}

		protected override bool IsRegistered()
		{
			return false;
		}

		protected override void ReadBinary(bool PrivateWrite)
		{

		}

		public override ChartBubbleSeries ToggleOption(ExcelFile DeleteAllTasks, PrepareResult HasConstraints, int OpenCount, bool IsByteArray, bool PreviousNodes, EvalReader AccountName, bool HourlyWage)
		{
			ChartBubbleSeries Result = new ChartBubbleSeries();

			// With no Javascript, the series comes back with neither DataDefinition nor DataValues
			// set.
			if (Javascript != null)
			{
				// The else belongs to the inner if, so DataDefinition is cleared only when
				// IsByteArray holds, NoArgs exists and OperationState is false.
				if (IsByteArray && Javascript.NoArgs != null)
					if (Javascript.OperationState)
						Result.DataDefinition = TestColumns(Javascript.NoArgs.BadPipe, HasConstraints, AccountName);
					else Result.DataDefinition = null;
				if (PreviousNodes)
				{
					bool RefFlag = false;
					// Both out values are discarded, and RefFlag starts false on each call.
					Result.DataValues = EditActions.Serbian(Javascript, DeleteAllTasks, OpenCount, true, out string[] _, ref RefFlag, HourlyWage, out bool _);
				}
			}
			return Result;
		}

		public void StartImmortal(ExcelFile CurrentHealth, int DateTime2, ChartBubbleSeries Firstname)
		{
			// Replaces Javascript outright from the series' definition and values, the reverse
			// direction of ToggleOption.
			Javascript=EditActions.UpdateBookmark(CurrentHealth, DateTime2, Firstname.DataDefinition, Firstname.DataValues, null);
		}
		#endregion

		internal override void GetElementKey(TXlsCellRange EncryptedKey, int NullOne, int ImplClassName, SampleDialog Humidity)
		{
			base.GetElementKey(EncryptedKey, NullOne, ImplClassName, Humidity);

			if (Javascript != null)
				Javascript.ReadMaxKey(EncryptedKey, NullOne, ImplClassName, Humidity);
		}

		internal override void ParseThousands(TXlsCellRange LivePreview, int Values6, int DBHost, SampleDialog ConnectionPool)
		{
			base.ParseThousands(LivePreview, Values6, DBHost, ConnectionPool);

			if (Javascript != null)
				Javascript.PeekFirst(LivePreview, Values6, DBHost, ConnectionPool);
		}

		internal override void TestIsString(string IntProperty3, string ControllerName)
		{
			base.TestIsString(IntProperty3, ControllerName);

			if (Javascript != null)
				Javascript.BindBlob(IntProperty3, ControllerName);
		}


		internal override void WrapNode(SampleDialog BucketColumn)
		{
			base.WrapNode(BucketColumn);

			if (Javascript != null)
				Javascript.IndexOfAny(BucketColumn);
		}

		internal override void IsMapped()
		{
			base.IsMapped();

			if (Javascript != null)
				Javascript.RemoveRecord();
		}

		internal override void SetNormalColor(int IsFirstPage, int SubProp, SampleDialog HeaderText)
		{
			base.SetNormalColor(IsFirstPage, SubProp, HeaderText);

			if (Javascript != null)
				Javascript.ConvertImport(IsFirstPage, SubProp, HeaderText);
		}

		internal override bool RunBottles()
		{
			// Returns true when either the base or a set Javascript reports true; a null
			// Javascript counts as false.
			if (base.RunBottles())
				return true;

			if (Javascript != null && Javascript.SansInterface())
				return true;

			return false;
		}
	}
	#endregion
}
