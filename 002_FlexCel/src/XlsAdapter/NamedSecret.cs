/*
 * Base class that walks a sequence of items and routes each one to an overridable handler chosen
 * by its kind. OpenProcess starts the sequence with PassThruArray, then takes items with
 * GetWebRoot until GetCurFile reports the end. It switches on each item's Geography value and
 * casts the item to the type that kind is handled as. Derived classes implement the abstract
 * hooks, and kinds listed with an empty case or not listed at all are passed over. FindConverter
 * shifts an integer by an offset, with range checks that raise ErrCantMovePartOfArrayFormula, and
 * MakeShort chooses between two ways of shifting a pair of values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Drawing.Imaging;

using FlexCel.Core;
using System.Security.Cryptography;

namespace FlexCel.XlsAdapter
{
	internal abstract class NamedSecret
    {
		#region Abstract
        protected abstract void TestAllCount(NotFound AString, out bool Encodings);
        protected abstract void SetCharBuffer(NLogger HoldItemPrompt);
        protected abstract void GetRoutes(CShellLink IsCaptured);
        protected abstract void HasImported(FlexCel.Core.ColdObservable BirthMonth);
        protected abstract void PageData(FlexCel.Core.RootAuto IsBackground, bool FirstRecord);
        protected abstract void CreateComboBox(FlexCel.Core.NoopConsumer NewImageWidth, bool CuisinesGerman);
        protected abstract void ToInt16(FlexCel.Core.ChangePassword PathExample, FlexCel.Core.SomeViewModel MultipleEntry, bool SourceVersion);
        protected abstract void GetCaller(FlexCel.Core.ArgModel AnyChar);
        protected abstract void IsEmptyString(FlexCel.Core.JsonLists FindNextText);

        /// <summary>
        /// DummyDataTable is forwarded as the flag to PageData, CreateComboBox and ToInt16, except
        /// for the kinds where TestAllCount computes the flag from the item itself.
        /// </summary>
        internal void OpenProcess(IsNotPartial RawValues, FlexCel.Core.ChangePassword SourceColumn, bool DummyDataTable)
        {
            SourceColumn.PassThruArray();
            while (!SourceColumn.GetCurFile())
            {
                NotFound ChannelExpectation = SourceColumn.GetWebRoot();
                switch (ChannelExpectation.Geography)
                {
                    case OAuthProvider.AssemblyOS:
                        IsEmptyString((FlexCel.Core.JsonLists)ChannelExpectation);
                        break;
                    case OAuthProvider.IgnoredObject:
                        {
                            // This kind uses a soft cast, so an item of another type is ignored
                            // instead of failing.
                            FlexCel.Core.ArgModel param = ChannelExpectation as FlexCel.Core.ArgModel;
                            if (param != null) GetCaller(param);
                        }
                        break;
                    case OAuthProvider.Divide:
                        SetCharBuffer((NLogger)ChannelExpectation);
                        break;
                    case OAuthProvider.RootNode:
                    case OAuthProvider.JobtypeField:
                    case OAuthProvider.HandledEof:
                        PageData((FlexCel.Core.RootAuto)ChannelExpectation, DummyDataTable);
                        break;
                    case OAuthProvider.Target:
                    case OAuthProvider.DefaultSource:
                    case OAuthProvider.TcpEnvelope:
                        CreateComboBox((FlexCel.Core.NoopConsumer)ChannelExpectation, DummyDataTable);
                        break;
                    case OAuthProvider.MaxHistory:
                        // ToInt16 receives the sequence itself as well as the item.
                        ToInt16(SourceColumn, (FlexCel.Core.SomeViewModel)ChannelExpectation, DummyDataTable);
                        break;
                    case OAuthProvider.LabelToCfNode:
                        GetRoutes((CShellLink)ChannelExpectation);
                        break;
                    case OAuthProvider.ScriptPacks:
                    case OAuthProvider.SegmentLength:
                        bool aBol;
                        // TestAllCount must run first because its out value replaces
                        // DummyDataTable for these kinds.
                        TestAllCount(ChannelExpectation, out aBol);
                        PageData((FlexCel.Core.ConfigGraph)ChannelExpectation, aBol);
                        break;
                    case OAuthProvider.Paused:
                    case OAuthProvider.Committed:
                        bool cBol;
                        TestAllCount(ChannelExpectation, out cBol);
                        CreateComboBox((FlexCel.Core.SessionState)ChannelExpectation, cBol);
                        break;
                    case OAuthProvider.Func:
                    case OAuthProvider.NotADateTime:
                        {
                            CSDemo dv = ChannelExpectation as CSDemo;
                            if (dv != null)
                            {
                                // Only results with TypeReference set call PrePost on
                                // RawValues.VolumeInfo, passing TotalLength, -1 and true.
                                FlexCel.Core.TFunctionSpec lBinds = dv.BuildResultEx();
                                if (lBinds.TypeReference)
                                {
                                    RawValues.VolumeInfo.PrePost(lBinds.TotalLength, -1, true);
                                }
                            }

                        }
                        break;
                    case OAuthProvider.Fragments:
                        HasImported((FlexCel.Core.ColdObservable)ChannelExpectation);
                        break;
                                        
                    // These kinds need no work here.
                    case OAuthProvider.Current:
                        break;
                    case OAuthProvider.StringArray:
                        break;
                    case OAuthProvider.TypeId:
                        break;
                    case OAuthProvider.TypeLayout:
                        break;
                    case OAuthProvider.Snapshot:
                        break;
                    case OAuthProvider.BuildinEvents:
                        break;
                                                                        
                }
            }
        }

        
		#endregion
		#region Helpers
		/// <summary>
		/// Adds the offset DefaultCreator to WriteCallCount and stores the result, or raises
		/// ErrCantMovePartOfArrayFormula when the move is refused. The work is done in a long, so
		/// the sum cannot overflow before it is checked against 0 and SelectionBrush.
		/// </summary>
		protected static void FindConverter(ref int WriteCallCount, int GroupHeight, int DefaultCreator, int SelectionBrush, bool ByKeyword)
			{
			long r = WriteCallCount;
			// With ByKeyword and a negative offset, a value inside the band from GroupHeight up to
			// GroupHeight minus the offset is refused: GroupHeight 5 and offset -3 reject 5, 6 and
			// 7.
			if (ByKeyword
				&& DefaultCreator < 0 
				&& GroupHeight >= 0 && r >= GroupHeight && r < GroupHeight - DefaultCreator)
				{
				// The return after raising the error keeps WriteCallCount unchanged.
				XlsMessages.ThrowException(XlsErr.ErrCantMovePartOfArrayFormula); return;
				}
			r = r + (DefaultCreator);
			// The shifted value must lie in 0..SelectionBrush inclusive, so 4 moved by -5 fails.
			if (r < 0 || r > SelectionBrush)
				{
				XlsMessages.ThrowException(XlsErr.ErrCantMovePartOfArrayFormula); return;
				}
			WriteCallCount = (int)r;
			}

		/// <summary>
		/// Computes a new value for AInteger and may update OverloadedData. With HasSymbols, a
		/// negative APIToken returns AInteger unchanged, and work happens only when exactly one of
		/// WrappedTarget and LastTag is true; both or neither leave both values as they were.
		/// Without HasSymbols, only WrappedTarget triggers InvokeCallback, whose updated
		/// OverloadedData becomes the result.
		/// </summary>
		protected static int MakeShort(FlexCel.Core.PropertyRule TopBlock, ref int OverloadedData, int AInteger, int CurLength, int GameObject, int APIToken, bool HasSymbols,bool WrappedTarget, bool LastTag, int FlipVertical, bool UseDBLocks)
			{
			if (HasSymbols)
				{
				if (APIToken < 0 ) {return AInteger;}
				if (WrappedTarget ^ LastTag)
					{
					// The band is non-empty only when GameObject is negative. A hit calls
					// AddAssignment, and the move still goes ahead afterwards.
					if (UseDBLocks && CurLength >= 0 && OverloadedData >= CurLength && OverloadedData < CurLength - GameObject)
						{
						TopBlock.AddAssignment();
						}

					// LastTag reverses the direction of the offset. The new OverloadedData is then
					// added to APIToken, and both sums pass through PrintToken with FlipVertical.
					int sgn = LastTag ? -GameObject : GameObject;
					int k = FlexCel.Core.PropertyRule.PrintToken(OverloadedData + sgn, FlipVertical);
					OverloadedData = k;
					AInteger =  FlexCel.Core.PropertyRule.PrintToken(APIToken + k, FlipVertical);
					}
				}
			else
				{
				if (WrappedTarget)
					{
					TopBlock.InvokeCallback(ref OverloadedData, CurLength, GameObject, FlipVertical, UseDBLocks);
					AInteger = OverloadedData;
					}
				}
			return AInteger;
			}


        #endregion
    }
}
