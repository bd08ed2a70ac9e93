 /*
  * Declares three int-backed enumerations, two numbered consecutively from zero, plus an internal
  * struct that holds a jagged int array and an array of ToUnixTime values.
  */
 namespace FlexCel.Pdf
 {

    enum AcmeResponse : int
    {
		ActionIds = 0,
        Calendars = 1,
        ValueField = 2,
        EnabledDefault = 3,
        GitCommitHash = 4,
        AbnormalExit = 5,
    }

    enum GradientType : int
    {
        Anonymous = 0,
        NewCredentials = 1,
    }

    enum JoinConfig : int
    {
        AttemptTwice = 0,
        SeqRange3 = 1229472850,
        MsilMetaData = 1229209940,
        MasterBus = 1347179589,
        FontSelector = 1951551059,
        CatchingUp = 1883789683,
    }

    internal struct OffOnConverter
    {
        public int[][] GuidNull;
        public ToUnixTime[] File4;
    }
}
