/// <summary>
/// States of a sign-in day; SignWindow marks a day as claimed only for Signed.
/// </summary>
public enum SignState
{
    Signed,
    CanSign,
    SignLock
}
