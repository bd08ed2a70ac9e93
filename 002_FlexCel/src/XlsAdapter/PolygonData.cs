/*
 * Groups a required DoDeleteTask, three optional parts, a CacheDecorator created in the
 * constructor and an AnyActionMatch, and runs the same operations across them. GetMemberNames
 * builds a new instance by passing each part through AdHocHandler.KeyDown, CacheDecorator.Benefits
 * or AnyActionMatch.InstanceMethod. BeginInit, ScanTypes and WidenFrom call DoDeleteTask without a
 * null check, so GetNameByType or ConvertEnum must have set it first.
 */
using System.Diagnostics;

namespace FlexCel.XlsAdapter
{
	#region PolygonData
	internal class PolygonData
	{
		internal StepDefinition DoDeleteTask;
		internal HiPerfTimer Analysis;
		internal EmittedLinkTo UIElements;

		internal JsonScanner Runnable;
		internal CacheDecorator AppId;
		internal bool Conditional;
        internal AnyActionMatch CorProcess;
        
        public PolygonData()
        {
            AppId = new CacheDecorator();
        }
    
		public PolygonData GetMemberNames(TwistEffect UniqueID)
		{
			PolygonData Result = new PolygonData();

            Result.DoDeleteTask = (StepDefinition)AdHocHandler.KeyDown(DoDeleteTask, UniqueID);
            Result.Analysis = (HiPerfTimer)AdHocHandler.KeyDown(Analysis, UniqueID);
            Result.UIElements = (EmittedLinkTo)AdHocHandler.KeyDown(UIElements, UniqueID);
            Result.Runnable = (JsonScanner)AdHocHandler.KeyDown(Runnable, UniqueID);
            
            Result.AppId = CacheDecorator.Benefits(AppId);
			Result.Conditional = Conditional;
            Result.CorProcess = AnyActionMatch.InstanceMethod(CorProcess);
                    
			return Result;
		}

		internal void BeginInit(StreamHelpers IsCustom, SomeEndpoints RBracketToken, bool SubFlowMode)
		{
			DoDeleteTask.ClearOptions(IsCustom, RBracketToken, 0);
			// With SubFlowMode set, Analysis and UIElements are not passed to ClearOptions.
			if (!SubFlowMode)
			{
				if (Analysis != null) Analysis.ClearOptions(IsCustom, RBracketToken, 0);
				if (UIElements != null) UIElements.ClearOptions(IsCustom, RBracketToken, 0);
			}

			if (Runnable != null) Runnable.ClearOptions(IsCustom, RBracketToken, 0);
            // AppId receives this instance as well as the two arguments.
            AppId.AddGetRoute(IsCustom, RBracketToken, this);
		}

		internal int ScanTypes(bool OpenCount)
		{
			int Max = (Analysis != null ? Analysis.OnResumed() : 0) + (UIElements != null ? UIElements.OnResumed() : 0);
			// OpenCount leaves out the same two parts BeginInit skips; with DoDeleteTask 10,
			// Analysis 4 and UIElements 6, the total is 10 plus Runnable and AppId instead of 20.
			if (OpenCount) Max = 0;

			return DoDeleteTask.OnResumed() + Max + (Runnable != null ? Runnable.OnResumed() : 0) + (int)AppId.MaybeType(this);
        }


		internal void GetNameByType(FlexCel.Core.TSheetType SpaRoom14)
		{
			// An existing DoDeleteTask is kept; a new one only learns whether the sheet is a
			// chart.
			if (DoDeleteTask == null) DoDeleteTask = new StepDefinition(SpaRoom14 == FlexCel.Core.TSheetType.Chart);
		}

		internal void WidenFrom(DockItem AsDouble, TextResponse PrimaryColor)
		{
			DoDeleteTask.GetStackDepth(AsDouble, 0, PrimaryColor);
			if (Runnable != null) Runnable.GetStackDepth(AsDouble, 0, PrimaryColor);

		}

		internal void ConvertEnum(PolygonData ExtraData)
		{
			// Takes ExtraData's objects by reference, so both instances share them; other fields
			// stay unchanged.
			DoDeleteTask = ExtraData.DoDeleteTask;			
			Runnable = ExtraData.Runnable;			
		}

		internal void SetTagCache(AutoHideBox ItemConverter)
		{
            // CorProcess is passed by reference, so ShowDialog may replace it.
            AnyActionMatch.ShowDialog(ref CorProcess, ItemConverter);
		}
	}

	#endregion

}
