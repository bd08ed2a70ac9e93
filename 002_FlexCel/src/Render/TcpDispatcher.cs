/*
 * Holds four integers as a comparable value, where ordering uses BlueChannel alone while equality
 * and hashing use all four fields.
 */
using System;
using FlexCel.Core;
namespace FlexCel.Render
{
    internal struct TcpDispatcher: IComparable
    {
        internal int BlueChannel;
        internal int AutoMaps;
        internal int EventsCreate;
        internal int Components;

        /// <summary>
        /// The second argument fills EventsCreate and the third fills AutoMaps, which is not the
        /// order the fields are declared in.
        /// </summary>
        public TcpDispatcher(int AuthorAge, int IsDecrement, int Forwarders, int HasStackTrace)
        {
            BlueChannel = AuthorAge;
            EventsCreate = IsDecrement;
            AutoMaps = Forwarders;
            Components = HasStackTrace;
        }

        #region IComparable Members

        public int CompareTo(object AsBsonDocument)
        {
            // Any object that FlxUtils.IsValType does not accept as a TcpDispatcher compares as
            // -1, so this instance sorts before it.
            if (!FlxUtils.IsValType(AsBsonDocument, out TcpDispatcher argument)) return -1;
            // With only BlueChannel compared, (1,2,3,4) against (1,9,9,9) gives 0 even though ==
            // returns false for that pair.
            return BlueChannel.CompareTo(argument.BlueChannel);
        }



        #endregion

        public override bool Equals(object LoggedInUser)
        {
            if (!FlxUtils.IsValType(LoggedInUser, out TcpDispatcher argument)) return false;
            return argument == this;
        }

        public override int GetHashCode()
        {
            // All four fields are passed here, matching the fields that == checks.
            return LogLevel.ParseOnes(BlueChannel, EventsCreate, AutoMaps, Components);
        }

        public static bool operator==(TcpDispatcher ContainerPort, TcpDispatcher IsRuntime)
        {
            return ContainerPort.BlueChannel == IsRuntime.BlueChannel && ContainerPort.AutoMaps == IsRuntime.AutoMaps && ContainerPort.EventsCreate == IsRuntime.EventsCreate && ContainerPort.Components == IsRuntime.Components;
        }

        public static bool operator !=(TcpDispatcher ContainerPort, TcpDispatcher IsRuntime)
        {
            return !(ContainerPort == IsRuntime);
        }
    }
}
