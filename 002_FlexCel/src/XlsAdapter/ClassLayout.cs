/*
 * Extends IndexedColumn with an optional NoopLogger held in ApiPath. Several overrides run the
 * base work first and then forward the same arguments to ApiPath, skipping the forward when it is
 * null. Both constructors call Successor, so Canonicalizer.StateDef, when set, is told of the new
 * object. OnDrop is the only place in this class that assigns ApiPath. SendIntroCard builds a copy
 * through the base, attaches a NoopLogger derived from this one, and replays RunObservable on the
 * copy.
 */
using FlexCel.Core;
using Entities = FlexCel.Core.ResourceStrings;
namespace FlexCel.XlsAdapter
{
	internal class ClassLayout: IndexedColumn
	{
		/// <summary>
		/// Null means nothing is attached: the forwarding methods then do nothing, CommandSuffix
		/// and NewLineChars give 0, Dialect gives false and CreateWithName gives true.
		/// </summary>
		internal NoopLogger ApiPath;

		internal ClassLayout(DotClass ConfigPath, ModelDto3 CanSplit, RestfulService HardwareId, AlwaysTrue SmtpUserName)
			:base(ConfigPath, CanSplit, HardwareId, SmtpUserName)
		{
			Successor();
		}

		private void Successor()
		{
			if (Canonicalizer.StateDef != null)
				Canonicalizer.StateDef.ExpandUrls(this);
		}

		/// <summary>
		/// Builds its own DotClass instead of taking one, and sets UrlOverride to 0 before StateDef
		/// is notified.
		/// </summary>
		internal ClassLayout(ModelDto3 IsNonVariant, RestfulService GlobalLock, AlwaysTrue TypeCharacter)
			:base(new DotClass(0, 61457, 0), IsNonVariant, GlobalLock, TypeCharacter)
		{
			UrlOverride = 0;
			Successor();
		}


		internal override void ShowNoMeetings()
		{
			base.ShowNoMeetings();
			if (Canonicalizer.StateDef != null)
				Canonicalizer.StateDef.GetDefaultSize(this);
			if (Canonicalizer.Binders != null)
				Canonicalizer.Binders.NoReturnValue(this);
		}

		protected override FloorFixture SendIntroCard(int ExamplePrefix, int AddToDo, RestfulService AutoCrop, ModelDto3 SqlServer, MessageSender TargetFolder)
		{
			var Result = (ClassLayout)base.SendIntroCard(ExamplePrefix, AddToDo, AutoCrop, SqlServer, TargetFolder);
			Result.Successor();
			// The copy's NoopLogger comes from this object's ApiPath; resetting Deselect to 0
			// means OnDrop raises CoreQueue for it only if CoreQueue is below 0.
			var FormatConx = NoopLogger.GuessAstType(ApiPath, TargetFolder);
			FormatConx.Deselect = 0;
			Result.OnDrop(FormatConx, true);
			Result.ApiPath.CreateShape(ref AutoCrop.CoreQueue);
			Result.RunObservable(ExamplePrefix, AddToDo, TargetFolder);

			return Result;
		}


		internal override void FreeLibrary(ProductsModule Evaluated, DockToolButton IsNotPublic, PROCESSENTRY32 ChildrenTokens)
		{
			base.FreeLibrary(Evaluated, IsNotPublic, ChildrenTokens);
			// SomeInt is read after the base call, so the value passed at the end counts only what
			// the ApiPath write added, e.g. 100 before and 130 after gives 30; with no ApiPath it
			// is 0.
			int OldSheetIndex = (int)Evaluated.SomeInt;

			if (ApiPath != null)
			{
				IsNotPublic = CloseElement(IsNotPublic);
				ApiPath.OpenMaster(Evaluated, IsNotPublic);
			}
			ChildrenTokens.GetAssemblies((int)(Evaluated.SomeInt - OldSheetIndex));

		}

		/// <summary>
		/// Changes the button only when ApiPath is a SybevoEncoder of type ListBox, setting
		/// MoveAllForward from the transformed client anchor and InsertionPoint to true; otherwise
		/// it is returned as passed.
		/// </summary>
		private DockToolButton CloseElement(DockToolButton ChildSpaces)
		{
			var VA = ApiPath as SybevoEncoder;
			if (VA != null && VA.MultiMedia == FlexCel.Core.TObjectType.ListBox)
			{
				TClientAnchor CA = IsCount.RebuildTree<IbmQx4>().WriteToElement();
				var Transform = CA.OnInlineType(new PathPrepender(1, 1, 100, ChildSpaces.Invariant));
				ChildSpaces.MoveAllForward = Transform;
				ChildSpaces.InsertionPoint = true;
			}
			return ChildSpaces;
		}

		internal override bool EventEntry(ref RopeTextReader JsonEncode)
		{
			// The out value is always BackGc; the result is true only when the base test passes
			// and nothing is attached.
			JsonEncode = RopeTextReader.BackGc;
			return base.TestMySql109() && ApiPath == null;
		}

		internal override void SetPermissions(FlexCel.Core.ExcelFile BindName, ref int ArrayProperty, ref int GoToFileReturn, ref int ServerUrl, PROCESSENTRY32 Postfixes, int IsLast, int EndTimeOfDay)
		{
			base.SetPermissions(BindName, ref ArrayProperty, ref GoToFileReturn, ref ServerUrl, Postfixes, IsLast, EndTimeOfDay);
			if (ApiPath != null)
				GoToFileReturn += (int)ApiPath.AskForLocation(BindName);

			// Overwrites whatever the base set, independent of ApiPath.
			ServerUrl = (int)(0xEC);
		}

		internal override void OnDrop(NoopLogger ViewModelPath, bool RetryToolTip)
		{
			ApiPath = ViewModelPath;
			if (ApiPath != null)
			{
				// CoreQueue only grows: with CoreQueue 5, Deselect 8 makes it 8, while Deselect 3
				// leaves it 5.
				if (ApiPath.Deselect > Canonicalizer.CoreQueue) Canonicalizer.CoreQueue = ApiPath.Deselect;
				if (Canonicalizer.Binders != null && ViewModelPath.Connect() == (RopeTextReader.BackGc)) Canonicalizer.Binders.MediaFeature(this, RetryToolTip);
			}
		}

		internal void RunObservable(int FriendlyDate, int HourlyWage, MessageSender ReadMode)
		{
			if (ApiPath != null)
			{
				ApiPath.LongStringTest(FriendlyDate, HourlyWage, ReadMode);
			}
		}

		internal override void SetAutoIndexId(FlexCel.Core.TXlsCellRange Devices, int SignUpLinkText, int InLock, MessageSender InputDateTime, bool DefaultStatus)
		{
			base.SetAutoIndexId(Devices, SignUpLinkText, InLock, InputDateTime, DefaultStatus);
			if (ApiPath != null)
			{
				ApiPath.PerformDown(Devices, SignUpLinkText, InLock, InputDateTime);
			}
		}

		internal override void TestNotEquals(FlexCel.Core.TXlsCellRange UserSetupUrl, int Relevant, int RequiredText, MessageSender RequestTimeout)
		{
			base.TestNotEquals(UserSetupUrl, Relevant, RequiredText, RequestTimeout);
			if (ApiPath != null)
			{
				ApiPath.MakeExpression(UserSetupUrl, Relevant, RequiredText, RequestTimeout);
			}
		}

		internal override void GetDictionary(string BrokerID, string UndoPrimitives)
		{
			base.GetDictionary(BrokerID, UndoPrimitives);
			if (ApiPath != null)
			{
				ApiPath.CastNegation(BrokerID, UndoPrimitives);
			}
		}

		internal override bool CreateWithName()
		{
			if (ApiPath == null)
				return true;
			return ApiPath.CtorNull();
		}

		internal int CommandSuffix
		{
			get
			{
				if (ApiPath != null)
					return (int)ApiPath.Deselect;
				return 0;
			}
		}

		internal bool Dialect
		{
			get 
			{
				// Only a SybevoEncoder carries this flag; for any other object the getter returns
				// false and the setter does nothing.
				var RO = ApiPath as SybevoEncoder;
				if (RO == null)
					return false;
				return RO.RegisterVar();
			}
			set 
			{
				var RO = ApiPath as SybevoEncoder;
				if (RO == null)
					return;
				RO.GetCsrfToken(value);
			}
		}

		internal int NewLineChars
		{
			get
			{
				var RO = ApiPath as SybevoEncoder;
				if (RO == null)
					return 0;
				return (int)RO.GetXmlWrite();
			}
			set
			{
				var RO = ApiPath as SybevoEncoder;
				if (RO == null)
					return;
				RO.PartialCycle2(value);
			}
		}

	}
}
