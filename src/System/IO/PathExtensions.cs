/*
 * Folds any number of path segments onto the first, applying Path.Combine left to right.
 */
using System.IO;

namespace System.IO {
  public static class PathExtensions {
    public static string Combine (string firstPath, params string[] otherPaths) {
      var result = firstPath;
      for (var i = 0; i < otherPaths.Length; i++) {
        result = Path.Combine (result, otherPaths[i]);
      }
      return result;
    }
  }
}
