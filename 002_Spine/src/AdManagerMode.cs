/*
 * Int constants 1, 16 and 256 use separate bits, so they can be OR-ed into one mask.
 */
using UnityEngine;


public static class AdManagerMode {
    public const int Banner = 1;
    public const int Interstitial = 16;
    public const int Video = 256;
}
