using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Text;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// The presentations kept on this machine.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoStore
    {
        /// <summary>
        /// The descriptors loaded by Initialize and added since, in no particular order.
        /// </summary>
        IReadOnlyList<LorvinoDescriptor> LorvinoDescriptors { get; }

        /// <summary>
        /// Loads the descriptors of every presentation in the signed-in user's storage folder,
        /// replacing those loaded before.
        /// </summary>
        Task Initialize();

        /// <summary>
        /// The descriptor with the Lid, or else the one with the Oid; null when there is none.
        /// </summary>
        LorvinoDescriptor GetByLidOrOid(Lid lid, Oid oid);

        /// <summary>
        /// A Lid that no presentation of the store and no folder in the storage folder has.
        /// </summary>
        Lid GenerateNewUniqueLid();

        /// <summary>
        /// Makes a new local presentation with the default content; null when its content could
        /// not be saved.
        /// </summary>
        Task<LorvinoDescriptor> CreateNewLocalLorvino();

        /// <summary>
        /// Adds the descriptor to the store (replacing one with the same Lid) and saves it.
        /// </summary>
        Task<bool> AddAndSaveLorvinoDescriptorAsync(LorvinoDescriptor lorvinoDescriptor);

        Task<bool> SaveLorvinoDescriptorAsync(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// Writes the content XML of the presentation, in UTF-8 unless another encoding is given.
        /// </summary>
        Task<bool> SaveLorvinoXmlAsync(Lid lid, string lorvinoXml, Encoding encoding = null);

        /// <summary>
        /// The content XML of the presentation; null when it cannot be read.
        /// </summary>
        Task<string> GetLorvinoXmlContent(Lid lid);

        /// <summary>
        /// Takes the presentation out of the store and deletes its folder and thumbnails.
        /// </summary>
        Task<bool> RemoveLorvinoAsync(Lid lid);

        /// <summary>
        /// Points the media of the content XML to their uploaded copies.
        /// </summary>
        Task<string> UpdateLorvinoXmlWithUploadedMediaEntities(string lorvinoXml, IDictionary<string, UploadMediaEntity> mediaEntities);
    }
}
