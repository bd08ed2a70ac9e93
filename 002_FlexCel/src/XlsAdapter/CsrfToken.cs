/*
 * Abstract base that sends each token of a BaseClass to a typed hook chosen by its TenantName,
 * plus two static helpers that move indexes with range checks. SetPEBytes drives the walk with
 * GetSentences3, Unmap1 and GetMonthNumber. It casts each token to the type its hook expects, so a
 * derived class implements the hooks and calls SetPEBytes once per sequence. GetRoDataRVA updates
 * a ref index in place and reports out-of-range moves through XlsMessages.ThrowException;
 * FindCombiner updates a ref index and returns a second one.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class CsrfToken
	{
		/// <summary>
		/// Runs before the Navigator/HeapList and NoEdit/DataSet hooks, and the flag it sets
		/// replaces ConditionType for that token.
		/// </summary>
		protected abstract void EvalComplete(CheckIdWindow LongValue, out bool XriResolver);
		protected abstract void FindMethodNode(ColorFunction OpenDocuments);
		protected abstract void ReadFrom(BuiltInTypes RequestOptions);
		protected abstract void TestHexData(LatLng SpaRoom7);
		protected abstract void WithIdentity(FlexCel.Core.NulloResponse HttpPort, bool IsPublic);


		protected abstract void AddForwarder(DynamicDrop Unmute, bool SpecialFolders);
		protected abstract void FindPath(BaseClass Decimal2, Notification ShowLogo, bool SerializedType);
		protected abstract void InstallService(FavoriteSite TargetProperty);
		protected abstract void OnInlineType(SampleWcf QueryCompleted);



		/// <summary>
		/// ConditionType reaches the hooks for Indent, SetterCache, TimezoneEvent, InTransit,
		/// BufferIndex, IsDBNullMethod and WuQuantizer tokens. Token kinds without a case are
		/// skipped.
		/// </summary>
		internal void SetPEBytes(Model4 IfMatchETag, BaseClass Schedules, bool ConditionType)
		{
			Schedules.GetSentences3();
			while(!Schedules.Unmap1())
			{
				CheckIdWindow Fi = Schedules.GetMonthNumber();
				switch(Fi.TenantName)
				{
					case SortHelpers.ValidTypes:
						// Direct casts throw InvalidCastException when a token's type does not
						// match its kind. Only the Calltype and Func/MasterColumn cases use
						// pattern checks, so they silently skip a mismatch.
						OnInlineType((SampleWcf)Fi);
						break;

					case SortHelpers.Calltype:
						if (Fi is FavoriteSite Site) InstallService(Site);
						break;

					case SortHelpers.GotoStatements:
						FindMethodNode((ColorFunction)Fi);
						break;

					case SortHelpers.Indent:
					case SortHelpers.SetterCache:
					case SortHelpers.TimezoneEvent:
						WithIdentity((FlexCel.Core.NulloResponse)Fi, ConditionType);
						break;

					case SortHelpers.InTransit:
					case SortHelpers.BufferIndex:
					case SortHelpers.IsDBNullMethod:
						AddForwarder((DynamicDrop)Fi, ConditionType);
						break;

					case SortHelpers.WuQuantizer:
						FindPath(Schedules, (Notification)Fi, ConditionType);
						break;

					case SortHelpers.TextWithId:
						ReadFrom((BuiltInTypes)Fi);
						break;

					case SortHelpers.Navigator:
					case SortHelpers.HeapList:
                        EvalComplete(Fi, out bool instVal);
						WithIdentity((FakeEnvelope)Fi, instVal);
						break;

					case SortHelpers.NoEdit:
					case SortHelpers.DataSet:
                        EvalComplete(Fi, out bool resVal);
						AddForwarder((FactoryHelper)Fi, resVal);
						break;

					case SortHelpers.Func:
					case SortHelpers.MasterColumn:
						if (Fi is Evaluator EvalToken)
						{
							GetHandler Handler = EvalToken.IsGeneral();
							// Handled here rather than by a hook: when RefCount is set, IsVirtual
							// is passed to IfMatchETag.Bounds.MiDarkBlue together with -1 and
							// true.
							if (Handler.RefCount) IfMatchETag.Bounds.MiDarkBlue(Handler.IsVirtual, -1, true);
						}
						break;

					case SortHelpers.Address:
						TestHexData((LatLng)Fi);
						break;
				}
			}
		}

        /// <summary>
        /// Moves ZoomCollection by MojePrezime, computed in long so the sum cannot overflow int
        /// before the range check. Example with VerifiedEmail, DifferentProp 8 and MojePrezime -5:
        /// a value of 10 lies in [8, 13) and throws, while a value of 15 lies outside that range
        /// and becomes 10.
        /// </summary>
        protected static void GetRoDataRVA(ref int ZoomCollection, int DifferentProp,
            int MojePrezime, int AllTargets, bool VerifiedEmail)
        {
            long Destination = ZoomCollection;
            if (VerifiedEmail && MojePrezime < 0 && DifferentProp >= 0 && Destination >= DifferentProp && Destination < DifferentProp - MojePrezime)
            {
                XlsMessages.ThrowException(XlsErr.ErrCantMovePartOfArrayFormula);
                return;
            }

            Destination += MojePrezime;
            // Results below 0 or above AllTargets get the same error; a result equal to AllTargets
            // itself is allowed.
            if (Destination < 0 || Destination > AllTargets)
            {
                XlsMessages.ThrowException(XlsErr.ErrCantMovePartOfArrayFormula);
                return;
            }

            ZoomCollection = (int)Destination;
        }

        /// <summary>
        /// Returns the new SecondItem and may update PropertyKeys. SecondItem comes back unchanged
        /// when IsPrimitive is set and LogOnProvider is negative, or when SecretType equals
        /// ClientName. In the non-primitive case, only SecretType leads to MultiModules.
        /// </summary>
        protected static int FindCombiner(MenuAuto RedoStack, ref int PropertyKeys,
            int SecondItem, int SubProp, int TimeFormatDays, int LogOnProvider,
            bool IsPrimitive, bool SecretType, bool ClientName, int CallbackPath, bool OrderVersion)
        {
            if (IsPrimitive)
            {
                if (LogOnProvider < 0) return SecondItem;
                if (SecretType ^ ClientName)
                {
                    if (OrderVersion)
                    {
                        if (SubProp >= 0 && PropertyKeys >= SubProp && PropertyKeys < SubProp - TimeFormatDays) RedoStack.FindWord4();
                    }

                    // ClientName flips the offset's sign. With PropertyKeys 4 and TimeFormatDays
                    // 3, the value passed on is 7, or 1 when ClientName is set.
                    int MB = ClientName ? 0 - TimeFormatDays : TimeFormatDays;

                    int YellowSpore = MenuAuto.OnAgeChanged(PropertyKeys + MB, CallbackPath);
                    PropertyKeys = YellowSpore;
                    // LogOnProvider is added to the already updated PropertyKeys, so it acts as an
                    // offset from the new position.
                    SecondItem = MenuAuto.OnAgeChanged(LogOnProvider + YellowSpore, CallbackPath);
                }
            }
            else
            {
                if (SecretType)
                {
                    RedoStack.MultiModules(ref PropertyKeys, SubProp, TimeFormatDays, CallbackPath, OrderVersion);
                    SecondItem = PropertyKeys;
                }
            }

            return SecondItem;
        }
    }
}
