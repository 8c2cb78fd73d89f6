/*
 * Defines the entry layout of a .pez archive. Every entry sits under the "lorvino" root, and the
 * derived paths are joined with the platform separator, for example lorvino\content.xml on
 * Windows.
 */
using System.IO;

namespace Lorvino.Desktop.Utils.IO
{
	public static class PezConstants
	{
		public const string RootFolderName = "lorvino";

		public const string DescriptorName = "descriptor.json";

		public const string LorvinoXmlName = "content.xml";

		public const string ThumbnailName = "preview.png";

		public const string AssetsFolderName = "repo";

		public static readonly string LorvinoDescriptorPath = Path.Combine(RootFolderName, DescriptorName);

		public static readonly string LorvinoXmlPath = Path.Combine(RootFolderName, LorvinoXmlName);

		public static readonly string ThumbnailPath = Path.Combine(RootFolderName, ThumbnailName);

		public static readonly string AssetsFolderPath = Path.Combine(RootFolderName, AssetsFolderName);
	}
}
