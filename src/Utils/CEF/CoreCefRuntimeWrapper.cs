/*
 * Registers Chromium (CEF) cross-origin whitelist entries when the runtime initializes, so pages
 * from the listed slides.example origins can make cross-origin requests to the listed target
 * hosts. Each call pairs one source origin with a target scheme and a target domain. The final
 * true argument also lets subdomains of the target domain match.
 */
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using Xilium.CefGlue;

namespace Lorvino.Desktop.Utils.Cef
{
    /// <summary>
    /// The Shared creation policy makes the MEF container hand out a single instance of this
    /// runtime wrapper to every importer.
    /// </summary>
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public class CoreCefRuntimeWrapper : CefRuntimeBase
    {
        public override void Initialize()
        {
            CefRuntime.AddCrossOriginWhitelistEntry("https://www.slides.example", "http", "youtube.com", true);
            CefRuntime.AddCrossOriginWhitelistEntry("https://www.slides.example", "https", "youtube.com", true);

            CefRuntime.AddCrossOriginWhitelistEntry("http://www.slides.example", "http", "slides.example", true);
            CefRuntime.AddCrossOriginWhitelistEntry("http://www.slides.example", "https", "slides.example", true);
            CefRuntime.AddCrossOriginWhitelistEntry("https://www.slides.example", "http", "slides.example", true);
            CefRuntime.AddCrossOriginWhitelistEntry("https://www.slides.example", "https", "slides.example", true);
            CefRuntime.AddCrossOriginWhitelistEntry("https://www.slides.example", "https", "cdn-a.slides.example", true);
            CefRuntime.AddCrossOriginWhitelistEntry("https://www.slides.example", "http", "cdn-a.slides.example", true);

            // The bare http origin gets only slides.example as a target. The CDN and upload-proxy
            // targets are registered only for the https origins.
            CefRuntime.AddCrossOriginWhitelistEntry("http://slides.example", "http", "slides.example", true);
            CefRuntime.AddCrossOriginWhitelistEntry("http://slides.example", "https", "slides.example", true);
            CefRuntime.AddCrossOriginWhitelistEntry("https://slides.example", "https", "cdn-a.slides.example", true);
            CefRuntime.AddCrossOriginWhitelistEntry("https://slides.example", "http", "cdn-a.slides.example", true);
            CefRuntime.AddCrossOriginWhitelistEntry("https://slides.example", "https", "cdn-b.slides.example", true);
            CefRuntime.AddCrossOriginWhitelistEntry("https://slides.example", "http", "cdn-b.slides.example", true);

            CefRuntime.AddCrossOriginWhitelistEntry("https://slides.example", "https", "upload-proxy.slides.example", true);
            CefRuntime.AddCrossOriginWhitelistEntry("https://slides.example", "http", "upload-proxy.slides.example", true);
        }
    }
}
