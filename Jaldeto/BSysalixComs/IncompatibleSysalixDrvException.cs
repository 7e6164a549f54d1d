/*
 * Thrown by OpenSysalixDrv when the native driver library or one of its entry points cannot be
 * found.
 */
using System;

namespace Jaldeto.BSysalixComs
{
    public class IncompatibleSysalixDrvException : Exception
    {
        public IncompatibleSysalixDrvException()
        {
        }

        public IncompatibleSysalixDrvException(string message)
            : base(message)
        {
        }
    }
}
