using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Maps each NancyCookie to its index in the base collection. The overrides shift the stored
	/// indexes whenever an entry is inserted or removed.
	/// </summary>
	internal class SparkleFolder: BsonToken<NancyCookie>
	{
		private FakeWriterNode SenderFactory = new FakeWriterNode();

		#region Creators
		public SparkleFolder()
		{
		}

        #endregion

		#region Public Methods

		internal int ReadLines(NancyCookie ResponseType, out bool IndentXml)
		{
			// True means the key was already known and ret is its stored index.
			IndentXml = true;
			int ret;
			if (SenderFactory.TryGetValue(ResponseType, out ret)) return ret;

			// For a new key, Redirect is called first. Its index is then read back as HasYield -
			// 1.
			Redirect(ResponseType);
			IndentXml = false;
			return HasYield - 1;
		}
        #endregion

        #region Private Methods

        internal override void LoadSchemaSet(NancyCookie InputBindings, int Engine)
		{
			base.LoadSchemaSet(InputBindings, Engine);
			// Existing indexes at or above Engine move up by one before the new key is stored at
			// Engine.
			if (Engine < LPWStr.Count - 1) Test3Keys(Engine, 1);
			SenderFactory[InputBindings] = Engine;
		}

		internal override void TestQuartz640(NancyCookie FieldCount, int Value3)
		{
			base.TestQuartz640(FieldCount, Value3);
			if (SenderFactory.Count == 0) return;

            NancyCookie Token = FieldCount;
			// Indexes above Value3 move down by one. For example, {a:1, b:3} with Value3 = 1
			// becomes {a:1, b:2}.
			if (Value3 <= LPWStr.Count) Test3Keys(Value3 + 1, -1);
			int ret;
			// EnumLiftUp runs only if the key still maps to the removed position.
			if (SenderFactory.TryGetValue(Token, out ret) && ret == Value3)
			{
				SenderFactory.EnumLiftUp(Token, this, Value3);
			}
		}

		private void Test3Keys(int AutoReload, int ByKeyword)
		{
			// Loops over a copy of the keys, so values can be assigned during the loop. This adds
			// ByKeyword to each index that is at least AutoReload.
			foreach (NancyCookie TextField in new List<NancyCookie>(SenderFactory.Keys))
			{
				if (SenderFactory[TextField] >= AutoReload) SenderFactory[TextField] = SenderFactory[TextField] + ByKeyword;
			}
		}

        #endregion
    }
}
