/*
 * A MEF-exported contract for turning appcast text, together with the installed version, into an
 * AppCast.
 */
using Lorvino.Desktop.Models.Update;
using System;
using System.ComponentModel.Composition;

namespace Lorvino.Desktop.Interfaces
{
    [InheritedExport]
    public interface IAppCastParser
    {
        AppCast Parse(string appCastContent, Version installedVersion);
    }
}
