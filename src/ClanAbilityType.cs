/*
 * Clan abilities as bit flags; each is one bit, so several combine with bitwise OR.
 */
using System;

[Flags]
public enum ClanAbilityType
{
	None       =   0,
	Gifting    =1<<0,
	Donating   =1<<1,
	Building1  =1<<2,
	Building2  =1<<3,
	Building3  =1<<4,
	Trading    =1<<5,
	Renting    =1<<6,
    ClanWar    =1<<7,
    Shop       =1<<8,
}
