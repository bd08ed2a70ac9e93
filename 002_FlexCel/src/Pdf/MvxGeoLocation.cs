/*
 * Classifies a string once at construction and keeps it together with, when needed, a converted
 * form plus two BsonElement arrays produced by AsyncHelpers.DeletedStream. TypeForward2 sets
 * EsConnection if any character fails NullType.AutoFromLoMdHi and SizeOfRawData if any passes
 * AsyncHelpers.GetRealSize; Ordered and Configs read those flags.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct MvxGeoLocation
	{
        public readonly string OtherMethods;
        public string CommentTags;
		public BsonElement[] MaxBackoff;
		public BsonElement[] DbBinaryType;
    	public MongoRegex LoggingName;

        public MvxGeoLocation(string ShowMinButton)
		{
            OtherMethods = ShowMinButton;

            LoggingName = TypeForward2(ShowMinButton);

            if ((LoggingName & MongoRegex.SizeOfRawData) != 0)
            {
                CommentTags = AsyncHelpers.DeletedStream(ShowMinButton, out MaxBackoff, out DbBinaryType);
            }
            else
            {
                // Without SizeOfRawData, CommentTags is the input itself and both arrays stay
                // null.
                CommentTags = OtherMethods;
                MaxBackoff = null;
                DbBinaryType = null;            
            }
		}

		public bool Ordered
		{
			get { return (LoggingName & MongoRegex.EsConnection) != 0; }
		}

		public bool Configs
		{
            get { return (LoggingName & MongoRegex.SizeOfRawData) != 0; }
		}

        private static MongoRegex TypeForward2(string Slider)
        {
            MongoRegex Local_result = MongoRegex.TimeoutState;

            for (int Local_i = 0; Local_i < Slider.Length; Local_i++)
            {
                if (!NullType.AutoFromLoMdHi(Slider[Local_i])) Local_result |= MongoRegex.EsConnection;
                if (AsyncHelpers.GetRealSize(Slider[Local_i])) Local_result |= MongoRegex.SizeOfRawData;
                // Returns early once the flags equal ChannelName; an empty string yields
                // TimeoutState.
                if (Local_result == MongoRegex.ChannelName) return Local_result;
            }
            return Local_result;
        }

    }
}
