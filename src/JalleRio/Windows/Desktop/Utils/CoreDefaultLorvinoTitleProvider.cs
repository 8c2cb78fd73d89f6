/*
 * Supplies a fixed default title string, the same on every read.
 */
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Desktop.Utils
{
  public class CoreDefaultLorvinoTitleProvider : IDefaultLorvinoTitleProvider
  {
    public string Title
    {
      get { return "Untitled Lorvino"; }
    }
  }
}
