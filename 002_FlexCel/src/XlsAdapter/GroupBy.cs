/*
 * Two record types that only forward work elsewhere. GroupBy keeps the constructor's data in its
 * base class, exposes its first 16 bytes of MatcherCache as a System.Guid, and in StartedOn stores
 * the result of a ColumnCount lookup on itself into the passed map's HttpForm. OrderViewModel's
 * ResumeJob hands itself to the reader's Friend.LoadFileData together with the EofReached value.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	/// <summary>
    /// Represents the GUID WindowsFormatsGroupBy
	/// </summary>
	internal class GroupBy:AReference
	{
		#region Constructors
		internal GroupBy(int AllValues, byte[] CountChanging): base(AllValues, CountChanging)
		{
		}
		#endregion

		#region Overrides
        internal override void StartedOn(SelectTool ResolutionUsec, StructInfo AlsoInPath, TintFunction ErrorMessages, ref APersistentMap IsCData)
		{
            StatMetadata _userFormat = ResolutionUsec.Applicables.ColumnCount(this);
            IsCData.HttpForm = _userFormat;
		}
		#endregion

		#region Public methods
		internal System.Guid MenuCategory
		{
			get
			{
				// System.Guid needs exactly 16 bytes, so any bytes beyond the first 16 are
				// ignored; Array.Copy throws if MatcherCache holds fewer.
				byte[] guid = new byte[16];
				Array.Copy(MatcherCache, 0, guid, 0, 16);
				return new System.Guid(guid);
			}
		}
		#endregion
	}




    /// <summary>
    /// Represents an unknown record in xls.
    /// </summary>
    internal class OrderViewModel : Balancing
    {
        #region Constructors
        internal OrderViewModel(int EscChar, byte[] Protection)
            : base(EscChar, Protection)
        {
        }
        #endregion

        #region Overrides
        internal override void ResumeJob(ReadIndexStats IntoIdentifier, TXlsxBandFormat SegmentCount)
        {
            IntoIdentifier.Friend.LoadFileData(SegmentCount.EofReached, this, false);
        }
        #endregion
    }


}
