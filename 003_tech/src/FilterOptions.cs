using System.Collections;

/// <summary>
/// Each member is one bit, so values combine with bitwise OR. None (0) means no bit is set.
/// </summary>
[Flags]
public enum FilterOptions : long
{
	None = 0,
	Option000 = 1,
	Option001 = 2,
	Option002 = 4,
	Option003 = 8,
	Option004 = 16,
	Option005 = 32,
	Option006 = 64,
	Option007 = 128,
	Option008 = 256,
	Option009 = 512,
	Option010 = 1024,
	Option011 = 2048,
	Option012 = 4096,
	Option013 = 8192,
	Option014 = 16384,
	Option015 = 32768,
	Option016 = 65536,
	Option017 = 131072,
	Option018 = 262144,
	Option019 = 524288,
	Option020 = 1048576,
	Option030 = 1073741824,
	Option040 = 1099511627776,
	Option050 = 1125899906842624,
	Option060 = 268435456
}

/// <summary>
/// A filter that owns one bit position in a mask. BitArray can hold more bits than a 64-bit flags
/// enum.
/// </summary>
public interface IObjectFilter
{
	int Id { get; }
	string FilterName { get; }
	short BitPosition { get; }
	BitArray BitMaskUnlimited { get; }
}
