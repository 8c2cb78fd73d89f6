// Stand-in for the online service's content calls (ILorvinoXmlService), on the presentations in its folder.
using System;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Desktop.Utils;

namespace OnlineService
{
    /// <summary>
    /// Each upload is the presentation's next version; a presentation the account lacks answers "not_found".
    /// </summary>
    public class LorvinoXmlService : ILorvinoXmlService
    {
        public const string NotFoundErrorCode = "not_found";

        private readonly string root;

        public LorvinoXmlService()
        {
            this.root = OnlineServiceFolder.Root;
        }

        public Task<OnlineLorvinoXmlHashResult> GetOnlineLorvinoXmlHashAsync(Oid oid)
        {
            var record = Find(oid);
            return Task.FromResult(new OnlineLorvinoXmlHashResult { LorvinoExists = record != null, Hash = record?.Hash ?? "UNKNOWN" });
        }

        public Task<ServiceRequestResult<OnlineLorvinoXmlVersionResult>> GetOnlineLorvinoXmlVersionAsync(Oid oid)
        {
            var record = Find(oid);
            return Task.FromResult(record == null
                ? ServiceResult.Failed<OnlineLorvinoXmlVersionResult>(NotFoundErrorCode)
                : ServiceResult.Of(new OnlineLorvinoXmlVersionResult { Version = record.Version }));
        }

        public Task<ServiceRequestResult<LorvinoXml>> GetLorvinoXmlAsync(Oid oid)
        {
            var record = Find(oid);
            string xml = record?.ReadContent(this.root);
            return Task.FromResult(xml == null
                ? ServiceResult.Failed<LorvinoXml>(NotFoundErrorCode)
                : ServiceResult.Of(new LorvinoXml(xml, record.Version, record.Hash)));
        }

        public Task<ServiceRequestResult<XmlUploadResult>> UploadLorvinoXmlAsync(Oid oid, string lorvinoXmlBase64, string hash = null)
        {
            string xml = new CompressionLibrary().DecompressWithZlib(Convert.FromBase64String(lorvinoXmlBase64));
            var record = PresentationRecord.Change(this.root, records =>
            {
                var found = PresentationRecord.Find(records, oid);
                found?.WriteContent(this.root, xml, hash);
                return found;
            });
            return Task.FromResult(record == null
                ? ServiceResult.Failed<XmlUploadResult>(NotFoundErrorCode)
                : ServiceResult.Of(new XmlUploadResult { Version = record.Version }));
        }

        private PresentationRecord Find(Oid oid)
        {
            return PresentationRecord.Change(this.root, records => PresentationRecord.Find(records, oid));
        }
    }
}
