#if (COMPACTFRAMEWORK && !PocketPC)
using System.Data.SqlServerCe;
#else
using System.Data.Common;
#endif
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class FieldRVATable
	{
		internal int PrettyPrinter;

		internal HistoryManager ResultEmitter;

		internal HistoryManager Reader4; 

		internal object Initobj;

		internal TValueType ParentFactory;

		internal int GitBinPath;

		internal int INTERFACE;

		internal WithSym32 FirstCheckIn;

		internal ThreadScope TheRelativeUrl;

		internal PolyFillType HasWidth;

		internal bool XmlnsNamespace;

		internal bool LineTree=false;

		internal MvxFullBinding Oldest;

		internal QueryArguments DoWhilePattern;

		internal FlexCel.Core.ServiceImage DefaultGen;

		internal int ClassToken;

		internal int DependsOn;
		internal FlexCel.Core.ExcelFile HoverLogic;

		 internal ScriptPipeline SomeUtcTime;

		internal SimpleService SingletonLock;

		 internal SimpleService LinkRegex;

		internal FieldRVATable()
		{            
			LoadLayouts();
			SomeUtcTime = null;
			SingletonLock = null;
			LinkRegex = null;
			HoverLogic = null;
		}

        internal FieldRVATable(FlexCel.Core.ServiceImage service)
			: this()
		{
			DefaultGen = service;
		}

		internal void LoadLayouts()
		{
			ClassToken = -1;
			DependsOn = -1;
			PrettyPrinter = -1;

			ResultEmitter = null;
			Reader4 = null;
			Initobj = null;
			ParentFactory = TValueType.Comment;
			GitBinPath = 0;
			INTERFACE = 0;
			FirstCheckIn = null;

			LineTree = false;
			Oldest = MvxFullBinding.EventsCreate;
		}
	}
}
