using System;
using GARRORIO.Common;

namespace GARRORIO.Interfaces
{
    /// <summary>
    /// The system log.
    /// </summary>
    public interface ISystemLog
    {

    }
}
