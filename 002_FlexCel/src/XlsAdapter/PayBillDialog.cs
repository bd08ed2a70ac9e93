using FlexCel.Core;
using System.Security;

#if FRAMEWORK30 || COMPACTFRAMEWORK
#else
using System.Xml.Serialization;
#endif

namespace FlexCel.XlsAdapter
{
    internal abstract class PayBillDialog : LeafSTMember
    {
        #region Abstract Methods

        internal abstract double JsonInputIs(out TCellType RawOptions, out TFlxFormulaErrorValue InitialValue);
        internal abstract void GetSessionID(BuffersCursor FieldsToSend, int NewRangeStop, PrepareResult IntroSent, Output2 GivenName);
        #endregion

        internal PayBillDialog(){}
        internal PayBillDialog(byte[] BundleState)
        {
        }

        [return: ToDoLU("TCellValue")]
        internal virtual object FetchChildren(ETaggedRequest SyntaxErrors, ref EvalReader SourceCodeLine)
        {
            return null;
        }

        internal override int WriteJson()
        {
            return base.WriteJson()+ 2;
        }

        #region dummies
        internal virtual void Penalize(ComponentDTO CreationDate, OutputBehavior ReadWriteProp, int NameStyle, int SuggestedState, int DirectlyToMe, int IsLinkMetaData)
        {
        }

        internal virtual void EatWhitespace(ComponentDTO FloatValue, int IconForeground, OutputBehavior Synthesized)
        {
        }
        internal virtual void EnumerateKeys(ComponentDTO ExpectedType, int ControlWorkQ, int TravelTime, OutputBehavior SelectedThread)
        {
        }
        internal virtual int ForwardChar1()
        {
            return GetLookupName();
        }
        internal virtual int DoInitialize()
        {
            return GetLookupName();
        }
        internal virtual int GetReference()
        {
            return GetLookupName();
        }
        #endregion

        internal void ClearAsync(InputNode IsInvalid)
        {
        }
    }
}
