/*
 * Outcome codes for a Response. Ok is the zero value, so new responses default to it.
 */
namespace Ixrebex.NativeClientCore.Messages
{
    public enum Status { Ok = 0, UserCancelled = 1, Error = 2 }
}
