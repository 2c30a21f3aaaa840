/*
 * Builds a LogonController for each incoming LogonRequest, as Service does for every Logon
 * message.
 */
using Ixrebex.NativeClientCore.Messages;

namespace Ixrebex.NativeClientCore.Controller
{
    public interface LogonControllerFactory
    {
        LogonController CreateController(LogonRequest request);
    }
}
