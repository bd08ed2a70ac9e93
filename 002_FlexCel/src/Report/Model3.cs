using System;
using System.Collections.Generic;
using System.Collections;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Render;

#if (MONOTOUCH)
#endif


#if(FRAMEWORK30)
using System.Xml.Linq;
using Interfaces=System.Collections.Generic.IList<FlexCel.Report.TValueType>;
#else
using FlexCel.XlsAdapter;
using Interfaces=System.Collections.ArrayList;
#endif

#if MONOTOUCH
using MonoTouch.UIKit;
#endif

#pragma warning disable 1591		//for FlexCel internal code, we dont require XML comments, and we dont require explicitly specifying visibility.

namespace FlexCel.Report
{
	internal class Model3: IDisposable
	{
		internal TValueType CacheEntries;
		internal int OldPosition;

		internal string Century;

		internal Model3(string DummyProp, TValueType ClientState, int SerializedType)
		{
			Century = DummyProp;
			CacheEntries = ClientState;
			OldPosition = SerializedType;
		}

		private ExitProcessor IsCorlib(FieldRVATable JobFiles)
		{
			ExitProcessor X = null;
			if (JobFiles.DefaultGen != null)
			{
				X = JobFiles.DefaultGen.SelectTrigger(Century, JobFiles.Initobj);
				JobFiles.DefaultGen.ReadParameter();
			}
			return X;
		}

		internal void PreCommit(FieldRVATable GotDefault)
		{
			GotDefault.Initobj = null;
			GotDefault.ParentFactory = CacheEntries;
		}

		protected virtual void ProcessStream(int NoCallback, int WriterList, int MapFunction, int RawOptions, FieldRVATable RootElement)
		{
			PreCommit(RootElement);
		}

		internal void HandleDrop(int ChunkSize, int ExecuteId, int AddedItems, int Renderer, FieldRVATable Hidden)
		{
			ExitProcessor Tmp = IsCorlib(Hidden);
			ProcessStream(ChunkSize, ExecuteId, AddedItems, Renderer, Hidden);
			if (Tmp != null) {Tmp.Unescaped = Hidden.Initobj; Hidden.DefaultGen.PopOnBigWorks();}
		}

		internal virtual TOneCellValue MakeDataJoin(int LParToken, int DefaultHeight, int Counter8, int Recover, ServiceImage Relatives, int FormIndex)
		{
			return null;
		}

		internal virtual TOneCellValue MetaWraps()
		{
			return MakeDataJoin(0, 0, 0, 0, null, 0);
		}

		internal virtual People ReadPosMap()
		{
			return null;
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool OnceProp)
		{
		}

		#endregion
	}
}
