/*
 * Represents one graphics-state resource: a number that builds its name, an alpha value with the
 * key it is written under, and an Attributable that may carry mask content and a resource writer.
 * AfterUninstall emits the operator that applies the state by name. AllDynamic writes that name
 * and a reference to the state's object number, which it fetches from the options on first use.
 * NullSafeEquals then writes the state object under that number. When mask content exists, it also
 * writes a form object through GetTypeInfo. CompareTo lets matching states be found in sorted
 * collections.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Stores a Graph state.
	/// </summary>
    internal class RedBranch: IComparable
	{
		private readonly int GroupLocked;
		/// <summary>
		/// Stays zero until AllDynamic fetches a number. NullSafeEquals writes under whatever value
		/// this holds, so AllDynamic must run first.
		/// </summary>
		private int InnerFactory;
        [ShouldBeReadOnly]
        private Attributable Accessor;

        private readonly string AppSecret;
		/// <summary>
		/// Object number of the mask form; NullSafeEquals sets it and GetTypeInfo reads it.
		/// </summary>
		private int Completed;
		private readonly int RxArray;
        private readonly TPdfToken AsyncState;

        public RedBranch(int aN, int aAlpha, TPdfToken aAlphaType, Attributable aClient, string aRect)
        {
            GroupLocked = aN;
			RxArray = aAlpha;
            AsyncState = aAlphaType;
            Accessor = aClient;
            AppSecret = aRect;
		}

        public void AfterUninstall(PortFinder aMemHolder)
        {
			_FILETIME.FromExpression(aMemHolder, PrecedingQuery + " " + TPdfTokens.GetString(TPdfToken.Commandgs));
		}

        public void AllDynamic(PortFinder aMemSaveCopy, SimpleMessage aRedTagOptions)
        {
			_FILETIME.CharNoCast(aMemSaveCopy, PrecedingQuery + " ");
			// Fetching only while the value is zero or below keeps the number stable, so repeated
			// references to one state point at the same object.
			if (InnerFactory <= 0)
			{
				InnerFactory = aRedTagOptions.GitLocalConfig();
			}
			ZoomTool.BitXor(aMemSaveCopy, InnerFactory);
		}

        public string PrecedingQuery
		{
			get
			{
				return TPdfTokens.GetString(TPdfToken.GStatePrefix) + GroupLocked.ToString(CultureInfo.InvariantCulture);
			}
		}

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "It is validated.")]
		public void NullSafeEquals(PortFinder aMemCopy, SimpleMessage aTypeSafeTagOptions)
		{
			ZoomTool.CreateAsync(aTypeSafeTagOptions, aMemCopy, InnerFactory);

			CaseStatement.ResumeJob(aMemCopy);
			CaseStatement.JsonInput3(aMemCopy, TPdfToken.TypeName, TPdfToken.ExtGStateName);
			// Alpha is stored on a 0 to 255 scale and written as a fraction; for example, 128
			// becomes 128/255, about 0.502.
			CaseStatement.EnumTest(aMemCopy, AsyncState, ParameterData.ToBsonDocument(RxArray/255.0));

			// With mask content, the state gets a luminosity soft mask whose G entry refers to the
			// form object numbered by Completed.
			if (Accessor.HistogramInput != null)
			{
				Completed = aTypeSafeTagOptions.GitLocalConfig();
				_FILETIME.FromExpression(aMemCopy, TPdfTokens.GetString(TPdfToken.SMaskName));
				CaseStatement.ResumeJob(aMemCopy);
				CaseStatement.JsonInput3(aMemCopy, TPdfToken.TypeName, TPdfToken.MaskName);
				CaseStatement.JsonInput3(aMemCopy, TPdfToken.SName, TPdfToken.LuminosityName);
				_FILETIME.CharNoCast(aMemCopy, TPdfTokens.GetString(TPdfToken.GName) + " ");
				ZoomTool.BitXor(aMemCopy, Completed);
				// Closes the soft-mask dictionary; the ChooseNextTest that follows closes the
				// state dictionary itself.
				CaseStatement.ChooseNextTest(aMemCopy);
			}

			CaseStatement.ChooseNextTest(aMemCopy);
			ZoomTool.TestFindModulo(aMemCopy);

			// The mask form is written only after the state object is finished, using the number
			// fetched into Completed above.
			if (Accessor.HistogramInput != null)
			{
				GetTypeInfo(aMemCopy, aTypeSafeTagOptions);
			}
		}

        public void GetTypeInfo(PortFinder aMemCopy, SimpleMessage aRedTagOptions)
		{
			ZoomTool.CreateAsync(aRedTagOptions, aMemCopy, Completed);

			CaseStatement.ResumeJob(aMemCopy);
			// The length entry is the mask string's character count.
			CaseStatement.EnterRunning(aMemCopy, TPdfToken.LengthName, Accessor.HistogramInput.Length);
			CaseStatement.JsonInput3(aMemCopy, TPdfToken.TypeName, TPdfToken.XObjectName);
			CaseStatement.JsonInput3(aMemCopy, TPdfToken.SubtypeName, TPdfToken.FormName);
            CaseStatement.EnumTest(aMemCopy, TPdfToken.BBoxName, AppSecret);
			_FILETIME.FromExpression(aMemCopy, TPdfTokens.GetString(TPdfToken.GroupName));

			CaseStatement.ResumeJob(aMemCopy);
			CaseStatement.JsonInput3(aMemCopy, TPdfToken.CSName, TPdfToken.DeviceGrayName);
			CaseStatement.JsonInput3(aMemCopy, TPdfToken.SName, TPdfToken.TransparencyName);
			CaseStatement.ChooseNextTest(aMemCopy);
			
			// Resources are written only when the Attributable supplies a writer; the text it
			// returns is placed inside the resources dictionary.
			if (Accessor.TargetResult != null)
			{
				_FILETIME.FromExpression(aMemCopy, TPdfTokens.GetString(TPdfToken.ResourcesName));
				CaseStatement.ResumeJob(aMemCopy);
				_FILETIME.CharNoCast(aMemCopy, Accessor.TargetResult(aMemCopy, aRedTagOptions));
				CaseStatement.ChooseNextTest(aMemCopy);
			}
			
			// Closes the form dictionary; the mask text follows between the two GoodDest calls.
			CaseStatement.ChooseNextTest(aMemCopy);
			GoodDest.NDCBottomTest(aMemCopy);
			
			_FILETIME.CharNoCast(aMemCopy, Accessor.HistogramInput);
			GoodDest.GenerateClass(aMemCopy);
			ZoomTool.TestFindModulo(aMemCopy);
		}

        /// <summary>
        /// Orders by alpha, then alpha kind, then mask data and bounding box ordinally. The number
        /// takes no part, so states that differ only there compare equal. Anything not of
        /// this type sorts first.
        /// </summary>
        public int CompareTo(Object NumberObjects)
        {
            RedBranch lOpac = NumberObjects as RedBranch;
            if (lOpac == null)
            {
                return -1;
            }

            //Compare alpha first for better performance, since it will almost always be different.
            int result = RxArray.CompareTo(lOpac.RxArray);
            // Alpha decides first; for example, 100 against 200 returns a negative result without
            // comparing the rest.
            if (result != 0) return result;

            result = AsyncState.CompareTo(lOpac.AsyncState);
            if (result != 0) return result;
            
			// Under ordinal comparison, a null mask string sorts before any non-null one.
			result = string.Compare(Accessor.HistogramInput, lOpac.Accessor.HistogramInput, StringComparison.Ordinal);
			if (result != 0) return result;
			result = string.Compare(AppSecret, lOpac.AppSecret, StringComparison.Ordinal);
			if (result != 0) return result;
			
            return 0;
        }
    }
}
