/*
 * Holds three independent boolean options for importing a Pez structure.
 */
namespace JalleRio.Windows.Core.Models
{
  public class PezStructureImporterSettings
  {
    public bool AsNew { get; set; }
    public bool CheckForMissingFonts { get; set; }
    public bool IgnoreMissingMedia { get; set; }
  }
}
