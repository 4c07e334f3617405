/*
 * Two-value enum whose explicit numbers fix Sandbox at 0 and Production at 1.
 */
namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox = 0,
        Production = 1,
    }
}
