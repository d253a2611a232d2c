/*
 * Gives the components' icons as bitmaps read from PNG resources embedded in the assembly. Each
 * property read builds a new Bitmap from the stream named after the property plus ".png".
 */
using System.Drawing;

namespace Isopod.Properties
{
  /// <summary>
  /// The components' icons, embedded in the assembly as PNG files.
  /// </summary>
  internal static class Resources
  {
    static Bitmap Load(string name)
    {
      return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream(name + ".png"));
    }

    internal static Bitmap complex { get { return Load("complex"); } }
    internal static Bitmap fieldpull { get { return Load("fieldpull"); } }
    internal static Bitmap sdftexicon { get { return Load("sdftexicon"); } }
    internal static Bitmap radialrainbow { get { return Load("radialrainbow"); } }
    internal static Bitmap isotrim { get { return Load("isotrim"); } }
  }
}
