using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
 /// <summary>
    /// A list of leaves.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    class VBTokenNode<T> where T : LeafLabel
    {
        #region Variables
	/// <summary>
        /// The leaves in the list.
        /// </summary>
        protected List<T> UseProperties;

	/// <summary>
	/// Set to 1 by every method that changes the list or its leaves; nothing here clears it.
	/// </summary>
	internal int ContrastEffect;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new empty list of leaves.
        /// </summary>
        internal VBTokenNode(): base()
        {
            UseProperties = new List<T>();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a new leaf to the list.
        /// </summary>
        /// <param name="LastWriteTime">Leaf to add.</param>
        internal void AppendCSS(T LastWriteTime)
        {
            ContrastEffect = 1;
            UseProperties.Add(LastWriteTime);
        }

	internal void Custom(int NewReference, T IsNewSlot)
        {
            ContrastEffect = 1;
            UseProperties.Insert(NewReference, IsNewSlot);
        }

        /// <summary>
        /// Replaces the leaf at position Relatives with a new one.
        /// </summary>
        /// <param name="IsSpecialName">New Leaf to add.</param>
        /// <param name="Relatives">Position to replace.</param>
        protected void TestServers(T IsSpecialName, int Relatives)
        {
            UseProperties[Relatives] = IsSpecialName;
            ContrastEffect = 1;
        }

        /// <summary>
        /// Returns the leaf at position LessThan.
        /// </summary>
	internal T this[int LessThan]
	{
	    get
	    {
		return UseProperties[LessThan];
	    }
	    set
	    {
		TestServers(value, LessThan);
	    }
	}

        /// <summary>
        /// Returns the number of leaves in the list.
        /// </summary>
        internal int SmtpServer
        {
            get
            {
                return UseProperties.Count;
            }
        }

        /// <summary>
        /// Removes all leaves from the list.
        /// </summary>
        internal void SetupInput()
        {
            ContrastEffect = 1;
            UseProperties.Clear();
        }

        /// <summary>
        /// Removes the leaf at position KeyNonceStore.
        /// </summary>
        internal void TestTake2(int KeyNonceStore)
        {
            ContrastEffect = 1;
            UseProperties.RemoveAt(KeyNonceStore);
        }

        /// <summary>
        /// Adds copies of the leaves in <paramref name="RotationY"/> to this list.
        /// </summary>
        /// <param name="RotationY">The list whose cells we want to use.</param>
        /// <param name="FastMod">Arguments that may be needed when transforming formulas.</param>
        internal void GetAllServers(VBTokenNode<T> RotationY, HomeAddress FastMod)
        {
            // Copying a list into itself would grow it while it is being read, so that is reported
            // as an internal error.
            if (RotationY.UseProperties == this.UseProperties) ResponseStream.AddFile(XlsErr.ErrInternal);
            ContrastEffect = 1;

            for (int i = 0; i < RotationY.SmtpServer; i++)
            {
            	// Each leaf is copied through CanReadMore with FastMod rather than shared between
            	// lists.
            	AppendCSS((T)LeafLabel.CanReadMore(RotationY[i], FastMod));
            }
        }

        #endregion

        #region Read & Write
        internal void EmitThis(QueryOperator LogOutput, TChartDataRecord TheBool1, FlexCel.Core.TXlsCellRange IsRejected)
        {
            // A null range saves every leaf; otherwise each leaf saves only what the range covers.
            if (IsRejected == null) GetWindowTitle(LogOutput, TheBool1);
            else Prepare2(LogOutput, TheBool1, IsRejected);
        }

        private void GetWindowTitle(QueryOperator MapValue, TChartDataRecord ServiceUris)
        {
            int count = this.SmtpServer;
            for (int i = 0; i < count; i++)
            {
                T c = this[i];
                c.OnAgeChanged(MapValue, ServiceUris);
            }
        }
        
        
        private void Prepare2(QueryOperator AssertMessage, TChartDataRecord Encodings, FlexCel.Core.TXlsCellRange Business)
        {
            int count = this.SmtpServer;
            for (int i = 0; i < count; i++)
            {
                T c = this[i];
                c.AsPost(AssertMessage, Encodings, Business);
            }
        }
        #endregion

        internal long FindOneAs(FlexCel.Core.TXlsCellRange EqualsSign)
        {
            // Size must match what EmitThis writes for the same range.
            if (EqualsSign == null) return LoadFullName();
            return TestSetTwice(EqualsSign);
        }

        private long LoadFullName()
        {
            long result = 0;

            int count = this.SmtpServer;
            for (int i = 0; i < count; i++)
            {
                T c = this[i];
                result += c.DoMouseDown();
            }
            
            return result;
        }

        private long TestSetTwice(FlexCel.Core.TXlsCellRange IsLaunchingNew)
        {
            long result = 0;

            int count = this.SmtpServer;
            for (int i = 0; i < count; i++)
            {
                T c = this[i];
                result += c.TestPlugins(IsLaunchingNew);
            }
            
            return result;

        }

        /// <summary>
        /// Every leaf is updated in place for the range operation, so the list is marked as
        /// changed.
        /// </summary>
        internal void StackAnalysis(FlexCel.Core.TXlsCellRange IsManaged, int IsPreserveSig, int Partition, int Longitude, int TestServer, TRangeCopyMode MTA2STA, TFlxInsertMode DefaultPoint, HomeAddress LessSource)
        {
            ContrastEffect = 1;

            int count = this.SmtpServer;
            for (int i = 0; i < count; i++)
            {
                T c = this[i];
                c.GetParentName(IsManaged, IsPreserveSig, Partition, Longitude, TestServer, MTA2STA, DefaultPoint, LessSource);
            }
        }

        internal void TestAppend(FlexCel.Core.TXlsCellRange IdHack, int MaxColor, int IsThreadSafe, HomeAddress Suspended)
        {
            ContrastEffect = 1;

            int count = this.SmtpServer;
            for (int i = 0; i < count; i++)
            {
                T c = this[i];
			    c.OnBufferClosed(IdHack, MaxColor, IsThreadSafe, Suspended);
            }
        }

        internal void GetStaticName(FlexCel.Core.TXlsCellRange SourceFooValue, int CatchType, int MarkMap, HomeAddress DataPath)
        {
            ContrastEffect = 1;

            int count = this.SmtpServer;
            for (int i = 0; i < count; i++)
            {
                T c = this[i];
                c.SetHotkey(SourceFooValue, CatchType, MarkMap, DataPath);
            }
        }

        /// <summary>
        /// This pass does not mark the list as changed.
        /// </summary>
        internal void DoExecuteAsGet(OuterSource ILOffset)
        {
            int count = this.SmtpServer;
            for (int i = 0; i < count; i++)
            {
                T c = this[i];
                c.ListQueuesImpl(ILOffset);
            }
        }
    }
}
