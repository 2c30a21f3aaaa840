/*
 * Contract for an object that performs one logon and returns the response to send back.
 */
using Ixrebex.NativeClientCore.Messages;

namespace Ixrebex.NativeClientCore.Controller
{
    public interface LogonController
    {
        Response Logon();
    }
}
