/*
 * Three MEF-exported, disposable contracts for the flash follow view: a CEF request handler, a
 * loader and a CEF resource handler. Each of them receives the FollowHtml to work with through
 * SetFollowHtml.
 */
using System;
using JalleRio.Windows.Common.Services.Models;
using Xilium.CefGlue;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    [InheritedExport]
    public interface IFlashFollowCefRequestHandler : 
        ICefRequestHandler,
        IDisposable
    {
        void SetFollowHtml(FollowHtml followHtml);
    }

    [InheritedExport]
    public interface IFlashFollowLorvinoLoader :
        IResourceHandler,
        IDisposable
    {
        void SetFollowHtml(FollowHtml followHtml);
    }

    [InheritedExport]
    public interface IFlashFollowResourceHandler :
        ICefResourceHandler,
        IDisposable
    {
        void SetFollowHtml(FollowHtml followHtml);
    }
}
