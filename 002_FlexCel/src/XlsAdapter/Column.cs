/*
 * Models a shape that owns a list of child shapes, held in NWButton, and passes most operations on
 * to them. Removal, cloning, saving, size counting and the range and rename notifications first
 * run the base behaviour and then make the same call on each child in order. Questions about
 * client data go to the last child through Evaluating. WriteAclRoles searches the children for the
 * first one of a requested type.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Column: SparkleShare 
	{
		internal Authorize2 NWButton;

		internal Column(Variance IconFile, CssResponse VerifiedEmail, RegisterModel VariableInfo, Column Checkin):
			base(IconFile, VerifiedEmail, VariableInfo, Checkin)
		{
			// Creates the child list as soon as the base constructor returns, so every override
			// can use NWButton.
			CopyItemsTo();
		}

		private void CopyItemsTo()
		{
			NWButton = new Authorize2();
		}

		internal override void CanSetOptions()
		{
			base.CanSetOptions ();
			NWButton.PreferConvert();
		}

		protected override SparkleShare EndPutBlock(int DebugMode, int MergePolicy, RegisterModel FullNameCache, CssResponse Capabilities, ClientMap Directories)
		{
			// The clone gets a new child list of its own before ShowWebPage fills it from this
			// instance's children, so the two shapes do not share one list.
			var result = (Column)base.EndPutBlock(DebugMode, MergePolicy, FullNameCache, Capabilities, Directories);
			result.CopyItemsTo();
			result.NWButton.ShowWebPage(DebugMode, MergePolicy, NWButton, FullNameCache, Capabilities, Directories);

			return result;
		}

		internal Authorize2 IsComImport
		{
			get
			{
				return NWButton;
			}
		}
		
		internal override void EnumSignatures(FileActions Tenant, InstanceProxy Confirmed, BookingPlace ZoomCollection)
		{
			base.EnumSignatures (Tenant, Confirmed, ZoomCollection);
			NWButton.SetFieldProps(Tenant, Confirmed, ZoomCollection);
		}
	
		internal override long VisitComment()
		{			
			// The size includes the children's bytes as counted by Test3438.
			return base.VisitComment() + NWButton.Test3438();
		}

		internal override bool GetSoundEx(ref MemberRefProps ToolbarOrder)
		{
			// With no children there is no last child to ask, so this returns false.
			if (NWButton.IsSingleton == 0) return false;
			return Evaluating.GetSoundEx(ref ToolbarOrder);
		}

        internal override void QuitClicked(TcpCommand SigningHost, bool ContinueToken)
		{
			Evaluating.QuitClicked(SigningHost, ContinueToken);
		}

		internal override bool CheckColor()
		{
			// Returns true as soon as any child's check succeeds, and false when there are no
			// children.
			for (var i = 0; i < NWButton.IsSingleton; i++)
			{
				if (NWButton[i].CheckColor()) return true;
			}
			return false;
		}

		internal override void GetSpaceAsync(byte[] ApprovedScope)
		{
		}

		internal SparkleShare Evaluating 
		{
			get 
			{
				// When the list is empty, reports ErrLoadingEscher through MongoUrl.BuildResult
				// before index -1 would be read.
				if (NWButton.IsSingleton == 0) MongoUrl.BuildResult(XlsErr.ErrLoadingEscher);
				return NWButton[NWButton.IsSingleton - 1];
			}
		}

		internal override void SimpleTest2(ExcelFile RecurringId, ref int Between, ref int SchedulerName, ref int ThisVariable, BookingPlace IsLinkMetaData, int IsMetaData, int HttpNotFound)
		{
			base.SimpleTest2( RecurringId, ref Between, ref SchedulerName, ref ThisVariable, IsLinkMetaData, IsMetaData, HttpNotFound);
			for (var i = 0; i < NWButton.IsSingleton; i++)
			{
				NWButton[i].SimpleTest2(RecurringId, ref Between, ref SchedulerName, ref ThisVariable, IsLinkMetaData, IsMetaData, HttpNotFound);
			}
		}

		internal override void PagingStep(TXlsCellRange HoldItemPrompt, int TypeHandle, int HasResources, ClientMap ThreadId, bool Cronexpression)
		{
			base.PagingStep( HoldItemPrompt, TypeHandle, HasResources, ThreadId, Cronexpression);
			for (var i = 0; i < NWButton.IsSingleton; i++)
			{
				NWButton[i].PagingStep(HoldItemPrompt, TypeHandle, HasResources, ThreadId, Cronexpression);
			}
		}

		internal override void LastOrDefault(TXlsCellRange QnAServices, int EndKey, int Humidity, ClientMap Emails)
		{
			base.LastOrDefault( QnAServices, EndKey, Humidity, Emails);
			for (var i = 0; i < NWButton.IsSingleton; i++)
			{
				NWButton[i].LastOrDefault(QnAServices, EndKey, Humidity, Emails);
			}
		}

		internal override void NoGrouping(string Checkout, string MainBundlePath)
		{
			base.NoGrouping(Checkout, MainBundlePath);
			for (var i = 0; i < NWButton.IsSingleton; i++)
			{
				NWButton[i].NoGrouping(Checkout, MainBundlePath);
			}
		}

        internal override T WriteAclRoles<T>()
		{
			// Returns the first child that is a T, never this shape itself, and default(T) when no
			// child matches.
			for (var i = 0; i < NWButton.IsSingleton; i++)
			{
				if (NWButton[i] is T res) return res;
			}
			return default(T);
		}

		internal override bool ParseComment()
		{
			return true;
		}
	}
}
