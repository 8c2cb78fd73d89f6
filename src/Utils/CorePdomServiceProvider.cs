using System;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Models.Pdom;

namespace Lorvino.Desktop.Utils
{
    /// <summary>
    /// Reads the model of the content with the XML processor; the content is of the current schema already.
    /// </summary>
    public class CorePdomServiceProvider : IPdomServiceProvider
    {
        private readonly ICoreLorvinoXmlProcessor lorvinoXmlProcessor;

        public CorePdomServiceProvider(ICoreLorvinoXmlProcessor lorvinoXmlProcessor)
        {
            this.lorvinoXmlProcessor = lorvinoXmlProcessor;
        }

        public Task<Pdom> ConvertAndParseXmlAsync(string lorvinoXml)
        {
            UploadMediaEntity[] mediaEntities;
            try
            {
                mediaEntities = this.lorvinoXmlProcessor.CollectMediaObjects(lorvinoXml);
            }
            catch (Exception)
            {
                return Task.FromResult<Pdom>(null);
            }

            var pdom = new Pdom();
            foreach (var mediaEntity in mediaEntities)
            {
                pdom.MediaAssets.Add(new MediaAsset { Url = mediaEntity.Url });
            }

            return Task.FromResult(pdom);
        }

        /// <summary>
        /// The content is of the current schema already, so a readable XML is given back as it is.
        /// </summary>
        public Task<ConvertedXmlResult> ConvertXmlAsync(string lorvinoXml)
        {
            try
            {
                this.lorvinoXmlProcessor.CollectMediaObjects(lorvinoXml);
                return Task.FromResult(new ConvertedXmlResult { Xml = lorvinoXml });
            }
            catch (Exception)
            {
                return Task.FromResult(new ConvertedXmlResult { IsPdomConversionError = true });
            }
        }
    }
}
