/*
 * Empties a StringBuilder by setting its Length to zero, which leaves its Capacity unchanged.
 */
using System.Text;

namespace System.Text {
  public static class StringBuilderExtensions {
    public static void Clear (this StringBuilder stringBuilder) {
      stringBuilder.Length = 0;
    }
  }
}
