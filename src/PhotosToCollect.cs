/*
 * A flags set of twelve photos, one bit each: combine them with |, test with &, and all twelve
 * give 4095.
 */
using System;

[Flags]
public enum PhotosToCollect
{
    None = 0,
    Photo1 = 1 << 0,
    Photo2 = 1 << 1,
    Photo3 = 1 << 2,
    Photo4 = 1 << 3,
    Photo5 = 1 << 4,
    Photo6 = 1 << 5,
    Photo7 = 1 << 6,
    Photo8 = 1 << 7,
    Photo9 = 1 << 8,
    Photo10 = 1 << 9,
    Photo11 = 1 << 10,
    Photo12 = 1 << 11
}
