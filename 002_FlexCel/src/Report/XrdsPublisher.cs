/*
 * Holds a string array, an object and a flag. NotNullOrEmpty returns a new instance with the flag
 * set to true, sharing the same array and object references and leaving the original unchanged.
 */
using System;

namespace FlexCel.Report
{
internal class XrdsPublisher
{
	internal String[] ShowTabs;
	internal Object FireCount;
    internal Boolean HexFloat;

    public XrdsPublisher(String[] SomeOtherParam, Object IsInUpdate)
	{
		ShowTabs = SomeOtherParam;
		FireCount = IsInUpdate;
		HexFloat = false;
	}

    public XrdsPublisher(String[] FooterView, Object LastMember, Boolean AnotherId)
	{
		ShowTabs = FooterView;
		FireCount = LastMember;
        HexFloat = AnotherId;
	}

	internal XrdsPublisher NotNullOrEmpty()
	{
		return new XrdsPublisher(ShowTabs, FireCount, true);
	}

}}
