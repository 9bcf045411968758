/*
 * Creates the single AdsHelper in a new GameObject when AdsManager is first used.
 */
using ASCSDK;
using UnityEngine;

public class AdsManager
{
    public static AdsHelper adsHelper = new GameObject("AdsHelper").AddComponent<AdsHelper>();
}
