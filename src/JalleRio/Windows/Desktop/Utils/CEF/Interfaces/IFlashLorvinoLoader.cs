/*
 * A MEF-exported, disposable resource handler for loading a flash lorvino. The opening mode is set
 * before use.
 */
using System;
using JalleRio.Windows.Core.Models.Enums;
using Xilium.CefGlue;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    [InheritedExport]
    public interface IFlashLorvinoLoader : 
        IResourceHandler,
        IDisposable
    {
        void SetOpeningMode(LorvinoOpeningMode openingMode);
    }
}
