using System;
using GARRORIO.Common;

namespace GARRORIO.Interfaces
{
    /// <summary>
    /// The performance log.
    /// </summary>
    public interface IPerformanceLog
    {

    }
}
