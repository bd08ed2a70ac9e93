/*
 * Keeps a single registered instance in AllTypeMaps.KeyGenerator. Construction and remapped copies
 * claim that slot and raise ErrBStoreDuplicated if it is already taken, while CtorCountZero
 * releases it. The other members address ReceivePort entries by 1-based position, checked against
 * ReceivePort.AssetsDir.
 */
namespace FlexCel.XlsAdapter
{
	internal class ImageActions: OpenImagesPad
	{
		internal ImageActions(ClassWithGuid DeviceMemory, KayakRegistry CellRef, DatabaseSchema FramePicture, OpenImagesPad FileBasedConfiguration): base(DeviceMemory, CellRef, FramePicture, FileBasedConfiguration)
		{
			TestAddRange();
		}

		private void TestAddRange()
		{
			if (AllTypeMaps.KeyGenerator == null) AllTypeMaps.KeyGenerator = this; else XlsMessages.ThrowException(XlsErr.ErrBStoreDuplicated);
		}

		protected override MvxSourceStep RemapNormal(int PartLength, int NotValidKeyType, DatabaseSchema entry0, KayakRegistry MsgHeaderGap, CoreTick AllowedValues)
		{
			// The copy returned by the base call must claim the slot as well, which throws if
			// KeyGenerator still holds another instance at that moment.
			ImageActions i = (ImageActions)base.RemapNormal(PartLength, NotValidKeyType, entry0, MsgHeaderGap, AllowedValues);
			i.TestAddRange();
			return i;
		}

		internal override void CtorCountZero()
		{
			base.CtorCountZero();
			AllTypeMaps.KeyGenerator = null;
		}

		#region Accessory functions
		internal void IListSmokeTest(int LoginFlags)
		{
			// Valid positions run from 1 to AssetsDir, so position 1 maps to element 0, and
			// anything outside that range, including 0, raises ErrExcelInvalid.
			if (LoginFlags < 1 || LoginFlags > ReceivePort.AssetsDir) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			ReceivePort[LoginFlags - 1].IsDefault();
		}

		internal void WarningDisable(int NoAliases)
		{
			if (NoAliases < 1 || NoAliases > ReceivePort.AssetsDir) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			ReceivePort[NoAliases - 1].NewLines();
		}

		internal void GetOccurrences()
		{
			for (int i = 0; i < ReceivePort.AssetsDir; i++)
			{
				// Each entry stores its own 1-based position, so the third entry gets 3.
				ReceivePort[i].Alterations = i + 1;
			}
		}

		internal override void GetUnixTime(MongoUtils CpsTable, CV_PMFR32_NVMA Columns, UpdateReason SdkConfig)
		{
			base.GetUnixTime(CpsTable, Columns, SdkConfig);
		}

		#endregion

		#region Consts
		public int OsVersion {get{return  ReceivePort.AssetsDir;}}
		#endregion
	}
}
