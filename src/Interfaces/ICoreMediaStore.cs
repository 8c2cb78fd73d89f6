/*
 * Extends the media store with a styles-to-logos mapping. The mapping is read per culture and Lid,
 * and saved per culture from media entities with an asynchronous success flag.
 */
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Lorvino.Desktop.Interfaces
{
    public interface ICoreMediaStore : IMediaStore
    {
        IDictionary<string, string> GetStylesLogosMappings(CultureInfo stylesCulture, Lid lid);

        Task<bool> SaveStylesLogosMappings(IEnumerable<MediaEntity> mediaEntities, CultureInfo culture);
    }
}
