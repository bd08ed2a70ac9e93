using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// A node that returns a value. It is not range dependent, so we can parse it at the beginning.
	/// </summary>
	internal class NullableGuid: ThemeManager
	{
        private ScriptState LinkObject;
		

        internal NullableGuid(string mObjectId, TOneCellValue mRefData, bool Processed) : base(mObjectId, TValueType.Html, -1)
        {

            // The Processed flag only chooses the state later copied to the result when the node
            // is evaluated.
            if (Processed)
            {
                LinkObject = ScriptState.XmlSerializer;
            }
            else
            {
                LinkObject = ScriptState.StateReadOnly;
            }
        }


        protected override void FindPreferred( int mAppDomainConstructionMask,  int mBaseColumnCount,  int mColKey1,  int mColKey2, ReaderStrategy mDColKey2)
		{
            // The state is set before the base evaluation so the base sees it.
            mDColKey2.Tokens = LinkObject;

            base.FindPreferred(mAppDomainConstructionMask, mBaseColumnCount, mColKey1, mColKey2, mDColKey2);
        }
	}
}
