/*
 * A MEF-exported logger for flash FPS test results per process and Oid. It returns a success flag.
 */
using JalleRio.Windows.Common.Models;
using System.ComponentModel.Composition;

namespace Lorvino.Desktop.Utils.Cef.Interfaces
{
    [InheritedExport]
    public interface IFlashSpeedTestLogger
    {
        bool LogFpsResult(string processId, Oid oid, string fpsTestResult);
    }
}
