#nullable enable
using System;
using System.Collections.Generic;
using System.Diagnostics;

#if CodeAnalysis
using System.Diagnostics.CodeAnalysis;
#else
using System.Diagnostics.CodeAnalysis;
#endif

namespace FlexCel.XlsAdapter
{
	internal class Invocation<T> where T : JsonConvert
	{
		private CastExpression<T>? RxNull;

		public void CompileStub(T IndexSize)
		{
			if (RxNull == null)
				RxNull = new CastExpression<T>(IndexSize);
			else
				RxNull = RxNull.IsElseIf(IndexSize);
		}

		public List<T>? ShouldEqual(int HasShopVerb, int ReplayFrom, out JsonConvert? ErrorStream)
		{
			if (RxNull == null) 
			{
				ErrorStream = null;
				return null;
			}

			return RxNull.OnLoggedIn(HasShopVerb, ReplayFrom, out ErrorStream);
		}

		internal void BuildCard()
		{
			RxNull = null;
		}

		internal void GetExtent(int IsUnmanaged, int Polygons, int JoinKeyword, int FlowDirection, bool IsUnrealized, Action<T> ReferenceList)
		{
			if (RxNull == null) return;
			RxNull.AddMoreTask(IsUnmanaged, Polygons, JoinKeyword, FlowDirection, IsUnrealized, ReferenceList);
		}
	}

    #region CastExpression
    
    internal class CastExpression<T> where T : JsonConvert
	{
		private const int ResultCount = 10;

		private  int NextId;
		private int WowBuffer;
		private int Retargetable;
		private int MaskExprClass;
		private  List<T>? Dialog;
		private  T[]? VarArg;
		private  int Packer;
		private  CastExpression<T>? Filename;
		private  CastExpression<T>? NullableRole;
		private  CastExpression<T>? Singulars;
		private  CastExpression<T>? Refanytype;

		public CastExpression(T TimeMinutes)
		{
			VarArg = new T[ResultCount];
			VarArg[0] = TimeMinutes;
			Packer = 1;

			NextId = TimeMinutes.D2sLookupY;
			WowBuffer = TimeMinutes.Negative;
			Retargetable = TimeMinutes.TestEvents;
			MaskExprClass = TimeMinutes.EnvVar1Value;
		}

		public CastExpression(T Recipients, int CurrentPalette, int Compiler, int CancelDelegate, int PrivateRead)
		{
			VarArg = new T[ResultCount];
			VarArg[0] = Recipients;
			Packer = 1;

			NextId = CurrentPalette;
			WowBuffer = Compiler;
			Retargetable = CancelDelegate;
			MaskExprClass = PrivateRead;
		}

		public CastExpression(T Cached, CastExpression<T> IsStartTag)
		{
			NextId = Cached.D2sLookupY;
			WowBuffer = Cached.Negative;
			Retargetable = Cached.TestEvents;
			MaskExprClass = Cached.EnvVar1Value;

			CheckSwitch(IsStartTag);

			GetNextState();
			Dialog = new List<T>();
			Dialog.Add(Cached);

			TestFindOne(out int IntPtr, out int ErrAddress);

			if (IsStartTag.MaskExprClass <= ErrAddress) 
			{
				if (IsStartTag.Retargetable <= IntPtr) 
				{
					Filename = IsStartTag;
					return;
				}
				else
				{
					if (IsStartTag.NextId > IntPtr) 
					{
						Singulars = IsStartTag;
						return;
					}
				}
			}
			else
			{
				if (IsStartTag.WowBuffer > ErrAddress)
				{
					if (IsStartTag.Retargetable <= IntPtr) 
					{
						NullableRole = IsStartTag;
						return;
					}
					else
					{
						if (IsStartTag.NextId > IntPtr)  
						{
							Refanytype = IsStartTag;
							return;
						}
					}
				}
			}

			RESTCommand.GetSubSystem(XlsErr.ErrInternal);
		}


		internal CastExpression<T> IsElseIf(T Dimensions)
		{
			if (VarArg != null) 
			{
				VarArg[Packer] = Dimensions;
				Packer++;

				#region AdjustRange	
				if (Dimensions.D2sLookupY < NextId)  NextId = Dimensions.D2sLookupY;
				if (Dimensions.Negative < WowBuffer) WowBuffer = Dimensions.Negative;
				if (Dimensions.TestEvents > Retargetable) Retargetable = Dimensions.TestEvents;
				if (Dimensions.EnvVar1Value > MaskExprClass) MaskExprClass = Dimensions.EnvVar1Value;
				#endregion

				if (Packer < ResultCount) return this;

                GetNextState();
                DistributeItems();
				Packer = 0;
				VarArg = null;
				return this;
			}

			if (Dimensions.D2sLookupY >= NextId && Dimensions.TestEvents <= Retargetable &&
				Dimensions.Negative >= WowBuffer && Dimensions.EnvVar1Value <= MaskExprClass)
			{
				TestFindOne(out int MiddleRow, out int TllStringPos);
				PlaceItem(MiddleRow, TllStringPos, Dimensions);

				return this; //everything is beautifully contained... that does not necesarily mean there's no holes.
			}

			return new CastExpression<T>(Dimensions, this);
		}

        private void DistributeItems()
        {
            TestFindOne(out int Inlined, out int Flush);
            for (int OnlyNumbers = 0; OnlyNumbers < Packer; OnlyNumbers++)
            {
                T DefaultInlineScript = VarArg![OnlyNumbers];
                PlaceItem(Inlined, Flush, DefaultInlineScript);
            }
        }

        private void PlaceItem(int DbType, int ModelBinders, T PaddingRight)
		{
			//make a tree of childrens
			if (Retargetable > NextId && MaskExprClass > WowBuffer)
			{
				if (PaddingRight.EnvVar1Value <= ModelBinders)
				{
					if (PaddingRight.TestEvents <= DbType)
					{
						AddToChild(ref Filename, PaddingRight, NextId, WowBuffer, DbType, ModelBinders);
						return;
					}
					else
					{
						if (PaddingRight.D2sLookupY > DbType)
						{
							AddToChild(ref Singulars, PaddingRight, DbType + 1, WowBuffer, Retargetable, ModelBinders);
							return;
						}
					}
				}
				else
				{
					if (PaddingRight.Negative > ModelBinders)
					{
						if (PaddingRight.TestEvents <= DbType)
						{
							AddToChild(ref NullableRole, PaddingRight, NextId, ModelBinders + 1, DbType, MaskExprClass);
							return;
						}
						else
						{
							if (PaddingRight.D2sLookupY > DbType)
							{
								AddToChild(ref Refanytype, PaddingRight, DbType + 1, ModelBinders + 1, Retargetable, MaskExprClass);
								return;
							}
						}
					}

				}
			}


			Dialog ??= new List<T>();
            Dialog.Add(PaddingRight);
		}

		

		private void AddToChild(
            ref CastExpression<T>? HoistedReturn, T IsRemoveOn, int GrandParent, int ReadMore, int SecondOne, int DesiredHeight)
		{
			if (HoistedReturn == null)
				HoistedReturn = new CastExpression<T>(IsRemoveOn, GrandParent, ReadMore, SecondOne, DesiredHeight);			
			else if(ContainsRange(HoistedReturn, IsRemoveOn.D2sLookupY, IsRemoveOn.Negative, IsRemoveOn.TestEvents, IsRemoveOn.EnvVar1Value))
                HoistedReturn.IsElseIf(IsRemoveOn);
			else
				HoistedReturn = new CastExpression<T>(IsRemoveOn, HoistedReturn);
		}

        private bool ContainsRange(CastExpression<T> IsEmptyElement,
            int UnderlyingList, int Credentials, int OverflowAction, int Subtotal)
        {
            return UnderlyingList >= IsEmptyElement.NextId && OverflowAction <= IsEmptyElement.Retargetable
                && Credentials >= IsEmptyElement.WowBuffer && Subtotal <= IsEmptyElement.MaskExprClass;
        }

        private void CheckSwitch(CastExpression<T> CustomerÆøå)
		{
			if (NextId > CustomerÆøå.NextId) NextId = CustomerÆøå.NextId;
			if (WowBuffer > CustomerÆøå.WowBuffer) WowBuffer = CustomerÆøå.WowBuffer;
			if (Retargetable < CustomerÆøå.Retargetable) Retargetable = CustomerÆøå.Retargetable;
			if (MaskExprClass < CustomerÆøå.MaskExprClass) MaskExprClass = CustomerÆøå.MaskExprClass;
		}

		public void GetNextState()
		{
			//We use power of 2 intervals to make the tree logN deep, not try to split the nodes in even lengths.
			int PropertyCache = Math.Max(MaskExprClass - WowBuffer, Retargetable - NextId) + 1;

			PropertyCache = IsClsCompliant(PropertyCache);

			int DataFactory = WowBuffer / PropertyCache * PropertyCache + PropertyCache - 1;
			int Start = NextId / PropertyCache * PropertyCache + PropertyCache - 1;

			while (Start < Retargetable || DataFactory < MaskExprClass)
			{
				PropertyCache *= 2;
				DataFactory = WowBuffer / PropertyCache * PropertyCache + PropertyCache - 1;
				Start = NextId / PropertyCache * PropertyCache + PropertyCache - 1;
			}

			MaskExprClass = DataFactory;
			Retargetable = Start;

			WowBuffer = MaskExprClass + 1 - PropertyCache;
			NextId = Retargetable + 1 - PropertyCache;
		}

        private static int IsClsCompliant(int HasBeenSeeked)
		{
            HasBeenSeeked--;
            HasBeenSeeked |= HasBeenSeeked >> 1;
            HasBeenSeeked |= HasBeenSeeked >> 2;
            HasBeenSeeked |= HasBeenSeeked >> 4;
            HasBeenSeeked |= HasBeenSeeked >> 8;
            HasBeenSeeked |= HasBeenSeeked >> 16;
            HasBeenSeeked++;

			return HasBeenSeeked;
		}

		internal List<T>? OnLoggedIn(int AnimalProperty, int DBUserName, out JsonConvert? EndCount)
		{
			if (AnimalProperty < NextId || AnimalProperty > Retargetable || DBUserName < WowBuffer || DBUserName > MaskExprClass)
			{
				EndCount = null;
				return null;
			}

			EndCount = new JsonConvert(NextId, WowBuffer, Retargetable, MaskExprClass);

			List<T> LogOnToolTip = new();
			TestHelp(AnimalProperty, DBUserName, EndCount, LogOnToolTip);

			return LogOnToolTip;
		}

		private void TestHelp(int Evaluator, int BigInteger, JsonConvert ILOffset, List<T> LogOnToolTip)
		{
			if (Dialog != null) LogOnToolTip.AddRange(Dialog);
			if (VarArg != null) LogOnToolTip.AddRange(new ArraySegment<T>(VarArg, 0, Packer));
			else
			{
				CastExpression<T>? N = FindChain(Evaluator, BigInteger, ILOffset);
				if (N != null) N.TestHelp(Evaluator, BigInteger, ILOffset, LogOnToolTip);
			}
		}

		private CastExpression<T>? FindChain(int RestartMessage, int Surname, JsonConvert Renderers)
		{
			TestFindOne(out int Property, out int Stock);
			if (RestartMessage <= Property)
			{
				Renderers.TestEvents = Property;
				if (Surname <= Stock) 
				{
					Renderers.EnvVar1Value = Stock;
					return Filename;
				}

				Renderers.Negative = Stock + 1;
				return NullableRole;
			}
			else
			{
				Renderers.D2sLookupY = Property + 1;
				if (Surname <= Stock) 
				{
					Renderers.EnvVar1Value = Stock;
					return Singulars;
				}

				Renderers.Negative = Stock + 1;
				return Refanytype;
			}
		}

		private void TestFindOne(out int TestOrderGuide, out int IntExec)
		{
			TestOrderGuide = (Retargetable + NextId + 1) / 2 - 1;
			IntExec = (MaskExprClass + WowBuffer + 1) / 2 - 1;
		}

		internal void AddMoreTask(int Utilities, int IsOperator, int RBraceToken, int UserStackFrame, bool ViewFactory, Action<T> RelevantFormat)
		{
			if (RBraceToken < NextId || Utilities > Retargetable ||
				UserStackFrame < WowBuffer || IsOperator > MaskExprClass)  return;

			StartStopwatch(Utilities, IsOperator, RBraceToken, UserStackFrame, ViewFactory, RelevantFormat);
		}


		private void StartStopwatch(int RequestCodec, int ShowAsPopup, int IsComImport, int MapPath, bool AskForEndTime, Action<T> Bodies)
		{
            if (Dialog != null)
            {
                for(int i=0; i<Dialog.Count; i++)
                {
                    if (Dialog[i].DeleteUser(RequestCodec, ShowAsPopup, IsComImport, MapPath, AskForEndTime))
                        Bodies(Dialog[i]);
                }
            }

            

			if (VarArg != null)
			{
				for (int i = 0; i < VarArg.Length; i++)
				{
                    if (VarArg[i] == null) break;
                    if (VarArg[i].DeleteUser(RequestCodec, ShowAsPopup, IsComImport, MapPath, AskForEndTime))
                        Bodies(VarArg[i]);
				}
			}
			else
			{
				Filename?.AddMoreTask(RequestCodec, ShowAsPopup, IsComImport, MapPath, AskForEndTime, Bodies);
				NullableRole?.AddMoreTask(RequestCodec, ShowAsPopup, IsComImport, MapPath, AskForEndTime, Bodies);
				Singulars?.AddMoreTask(RequestCodec, ShowAsPopup, IsComImport, MapPath, AskForEndTime, Bodies);
				Refanytype?.AddMoreTask(RequestCodec, ShowAsPopup, IsComImport, MapPath, AskForEndTime, Bodies);
			}
		}
		#endregion
	}

	internal readonly struct ProjectionTask
	{
		private readonly ushort TxtServer;

		public ProjectionTask(ushort CustomErrors)
		{
			TxtServer = CustomErrors;
		}

		public const int StatementStart = 65534;
		public ProjectionTask SanityTest()
		{
			if (TxtServer < StatementStart) return (ProjectionTask)(ushort)(TxtServer + 1);
			else return (ProjectionTask)(ushort)1;
		}

		public ushort AllPlans => TxtServer;

		public bool WhenLoop(ProjectionTask LastListType)
		{
			return TxtServer == LastListType.TxtServer;
		}

		public override bool Equals(object? FSyncTrue)
		{
			if (FSyncTrue is not ProjectionTask lsi) return false;
			return WhenLoop(lsi);
		}

		public override int GetHashCode()
		{
			return TxtServer.GetHashCode();
		}

		public static bool operator ==(ProjectionTask IsStaticCache, ProjectionTask IsWildcard)
		{
			return IsStaticCache.WhenLoop(IsWildcard);
		}

		public static bool operator !=(ProjectionTask IsStaticCache, ProjectionTask IsWildcard)
		{
			return !IsStaticCache.WhenLoop(IsWildcard);
		}

		public static implicit operator ProjectionTask(ushort MessageOrdinal)
		{
			return new ProjectionTask(MessageOrdinal);
		}
	}
}
