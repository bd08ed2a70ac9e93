/*
 * Implements a switch: a key expression is compared against a list of case values, and the result
 * expression of the first matching case is evaluated as the node's value. PushNewItem splits the
 * tag's arguments and builds one case per value and result pair, with a trailing unpaired argument
 * becoming the default case. TestMaxLocal picks the case, and FindPreferred evaluates it or yields
 * #N/A when no case matches. The key and every case's result node are disposed together with this
 * node.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class NegativeEnum: ThemeManager
	{
		#region Variables

        private TOneCellValue FldKey;
        
		private NullPointer[] mCaseLabels;

		#endregion

		#region Private
        internal NegativeEnum(string MagazineName, TOneCellValue btype, TOneCellValue mKey1, NullPointer[] EColorNames) : base(MagazineName, TValueType.SWITCH, -1)
		{
            FldKey = mKey1;
            
			mCaseLabels = EColorNames;
		}


        internal static NegativeEnum PushNewItem(ExcelFile mLCID, MisfireHandler mStyleX, int APreTWHeader, MsfDirectory ButtonsClick, FlexCelReport EColCount, TOneCellValue mCellWordWrap, TRichString Swt, TRichString sctCases)
		{
			List<TRichString> lstr = new List<TRichString>();
            ErrorDialog.TestAverage(Swt, sctCases, lstr);
            
			// At least a key, one case value and one result are required.
			if (lstr.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, new object[]{Swt});
			
			// Pairs follow the key, so an even argument count leaves a trailing default. With 6
			// arguments (key, v1, r1, v2, r2, d) there are 3 cases: i=0 reads lstr[1] and lstr[2],
			// i=1 reads lstr[3] and lstr[4], and i=2 finds position 5 not below 5 and becomes the
			// default using lstr[5]. With 5 arguments there are 2 cases and no default.
			NullPointer[] Cases = new NullPointer[lstr.Count / 2];
			
			int i;
			int SwitchVal2Pos;
			for (i = 0; i < Cases.Length; i++)
			{
				SwitchVal2Pos = 1 + i * 2;
				if (SwitchVal2Pos < lstr.Count - 1)
				{
					Cases[i].OptionPages = lstr[SwitchVal2Pos].ToString();
					Cases[i].XmlnsProperty = new FlexCel.Core.BsonTypeMapper(lstr[SwitchVal2Pos].ToString(), mLCID, ButtonsClick, EColCount, mStyleX);
					SwitchVal2Pos++;
				}
				else
				{
					// A default case has no XmlnsProperty, which TestMaxLocal treats as matching
					// any key.
					Cases[i].OptionPages = "(default)";
				}

				// Each result starts parsing from the caller's sheet position rather than one left
				// over from an earlier case.
				int actSh = APreTWHeader;
				Cases[i].EndElement = ErrorDialog.FindTypeOrNull(ErrorDialog.LogicalAndTest(mLCID, lstr[SwitchVal2Pos], ref actSh), mLCID, mStyleX, actSh, ButtonsClick, EColCount);
			}

			int actSh2 = APreTWHeader;
            return new NegativeEnum(Swt.ToString(), mCellWordWrap, ErrorDialog.FindTypeOrNull(ErrorDialog.LogicalAndTest(mLCID, lstr[0], ref actSh2), mLCID, mStyleX, actSh2, ButtonsClick, EColCount), Cases);
        }

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
                    if (FldKey != null)
                    {
                        FldKey.Dispose();
                    }
                    
					if (mCaseLabels != null)
					{
						for (int i = 0; i < mCaseLabels.Length; i++)
						{
							if (mCaseLabels[i].EndElement != null)
							{
								mCaseLabels[i].EndElement.Dispose();
							}
						}
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion
		
        protected override void FindPreferred( int mAppDomainConstructionMask,  int mBaseColumnCount,  int nSID1,  int mColKey2, ReaderStrategy mDColKey2)
		{
            base.FindPreferred(mAppDomainConstructionMask, mBaseColumnCount, nSID1, mColKey2, mDColKey2);
            
			TOneCellValue ex = TestMaxLocal(mAppDomainConstructionMask, mBaseColumnCount, nSID1, mColKey2, mDColKey2.Tooltip, mDColKey2.RegexCache);
            if (ex == null)
            {
                mDColKey2.ExternalHttp = TFlxFormulaErrorValue.ErrNA;
                return;
			}
            ex.TestFindModulo(mAppDomainConstructionMask, mBaseColumnCount, nSID1, mColKey2, mDColKey2);
		}

        internal override FlexCel.Report.TOneCellValue TestMaxLocal(int AppDomainFlags, int mAppDomainConstructionMask, int WrapLevel,  int mColKey2, FlexCel.Core.InstanceOption ColSpan, int mIsSparse)
		{
			ReaderStrategy res2 = new ReaderStrategy(ColSpan);
			FldKey.TestFindModulo(AppDomainFlags, mAppDomainConstructionMask, WrapLevel, mColKey2, res2);

			for (int i = 0; i < mCaseLabels.Length; i++)
			{
				// Cases are tried in order and the first match wins; the default, built last, is
				// reached only when no value matches.
				if (mCaseLabels[i].XmlnsProperty == null || AsSerialized(res2.ExternalHttp, mCaseLabels[i].XmlnsProperty.ModifyStack(AppDomainFlags, mAppDomainConstructionMask, WrapLevel, mColKey2, ColSpan, mIsSparse)))
				{
                    if (ColSpan != null)
                    {
                        // When a ColSpan is supplied, the chosen branch is recorded as text
                        // holding the key value and the case label.
                        ColSpan.GetEpochRecord("(switch)" + ColorJob.AssetPaths(res2.ExternalHttp) + " = " + mCaseLabels[i].OptionPages, true);
                    }

                    return mCaseLabels[i].EndElement;
				}
			}
			return null;
		}

		private bool AsSerialized(object Venues, object IsMacro)
		{
            // Both values pass through Service2.PeekUpperChar before Service2.GetBoundaries
            // compares them; an error result counts as no match and zero as equality.
            object res = Service2.GetBoundaries(Service2.PeekUpperChar(Venues), Service2.PeekUpperChar(IsMacro));
            if (res is TFlxFormulaErrorValue) return false;
            return (int)res == 0;
		}
    }
}
