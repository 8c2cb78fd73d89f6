/*
 * Imports one converted folder into the store. It loads and converts the XML, then loads the
 * descriptor and applies the given title. Next it adjusts the descriptor's identifiers against any
 * matching item already in the store. Last it finishes the import as not new, with no missing-font
 * check and with missing media ignored.
 */
using System;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces.Migration;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using Lorvino.Desktop.Interfaces.IO;

namespace Lorvino.Desktop.Utils.Migration
{
    public class PezStructureMigrationSession : IPezStructureMigrationSession
    {
        private readonly string temporaryPath;
        private readonly IPezStructureImporter pezStructureImporter;
        private readonly ILorvinoStore lorvinoStore;

        public PezStructureMigrationSession(ILorvinoStore lorvinoStore, IPezStructureImporter pezStructureImporter, string temporaryPath)
        {
            this.temporaryPath = temporaryPath;
            this.pezStructureImporter = pezStructureImporter;
            this.lorvinoStore = lorvinoStore;
        }

        public async Task Import(string title)
        {
            LorvinoDescriptor lorvinoDescriptor = null;

            var convertedLorvino = pezStructureImporter.LoadAndConvertLorvinoXml(temporaryPath);

            lorvinoDescriptor = pezStructureImporter.LoadAndUpdateLorvinoDescriptor(temporaryPath, convertedLorvino, title, true);
            // Identifiers must be adjusted before FinalizeImport, so the store receives the
            // changed Lid, Oid and title.
            SetParametersIfAlreadyExists(lorvinoDescriptor);

            var pezStructureImporterSettings = new PezStructureImporterSettings
            {
                AsNew = false,
                CheckForMissingFonts = false,
                IgnoreMissingMedia = true
            };

            await pezStructureImporter.FinalizeImport(temporaryPath, convertedLorvino, lorvinoDescriptor, pezStructureImporterSettings);
        }

        /// <summary>
        /// Finds any stored item with the same Lid or Oid. With no match, an Oid only forces
        /// synchronization. With a match, a shared Lid is replaced by a new unique Lid. A shared
        /// Oid is dropped, the title gets a prefix and synchronization is not forced.
        /// </summary>
        public void SetParametersIfAlreadyExists(LorvinoDescriptor migrationLorvinoDescriptor)
        {
            var lorvinoDescriptor = lorvinoStore.GetByLidOrOid(migrationLorvinoDescriptor.Lid, migrationLorvinoDescriptor.Oid);
            if (lorvinoDescriptor == null)
            {
                // A new item that already has a server identity is flagged for forced
                // synchronization.
                if (migrationLorvinoDescriptor.Oid != null)
                {
                    migrationLorvinoDescriptor.ForceSynchronization = true;
                }

                return;
            }

            // The match may have come from the Oid alone, so the Lid is compared again before a
            // new one is generated.
            if (migrationLorvinoDescriptor.Lid != null && lorvinoDescriptor.Lid == migrationLorvinoDescriptor.Lid)
            {
                migrationLorvinoDescriptor.Lid = lorvinoStore.GenerateNewUniqueLid();
            }

            if (migrationLorvinoDescriptor.Oid != null && lorvinoDescriptor.Oid == migrationLorvinoDescriptor.Oid)
            {
                // For example, a stored item with Lid L1 and Oid O1 against an incoming item with
                // L1, O1 and title "Deck" leaves the incoming item with a new Lid, no Oid and the
                // title "Migrated - Deck".
                migrationLorvinoDescriptor.Oid = null;
                migrationLorvinoDescriptor.Title = "Migrated - " + migrationLorvinoDescriptor.Title;
                return;
            }

            // The match was by Lid only, so a differing Oid is kept and synchronization is forced.
            if (migrationLorvinoDescriptor.Oid != null)
            {
                migrationLorvinoDescriptor.ForceSynchronization = true;
            }
        }
    }
}
