using System;
using System.IO;

namespace XamlEditor.IO
{
    public static class Path
    {
        /// <summary>
        /// Comparison is case-insensitive; the result keeps the case of fullPath.
        /// </summary>
        public static string GetRelativePath(string fullPath, string basePath, bool includePoint)
        {
            if (basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                basePath = basePath.Substring(0, basePath.Length - 1);
            if (fullPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                fullPath = fullPath.Substring(0, fullPath.Length - 1);

            // Only a base path that is a leading folder of fullPath is cut off.
            if (IsLeadingFolder(basePath, fullPath))
            {
                if (includePoint) return "." + fullPath.Substring(basePath.Length);
                else
                {
                    fullPath = fullPath.Substring(basePath.Length);
                    if (fullPath.StartsWith(System.IO.Path.DirectorySeparatorChar.ToString())) fullPath = fullPath.Remove(0, 1);
                    return fullPath;
                }
            }
            else
            {
                string levelUp = "";
                string checkPath = basePath;
                // Climbs one folder at a time and adds "..\" for each level, until an ancestor is
                // found leading fullPath. For example, base c:\a\b and full c:\a\x give ..\x.
                int lastIndex = checkPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                // The loop stops before index 0, so a path with no common ancestor is returned
                // unchanged, as an absolute path.
                while (lastIndex > 0)
                {
                    checkPath = checkPath.Substring(0, lastIndex);
                    levelUp += ".." + System.IO.Path.DirectorySeparatorChar;
                    if (IsLeadingFolder(checkPath, fullPath))
                    {
                        if (fullPath.Length == checkPath.Length)
                            return levelUp.Substring(0, levelUp.Length - 1);
                        else
                            return levelUp + fullPath.Substring(checkPath.Length + 1);
                    }
                    else
                        lastIndex = checkPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar, checkPath.Length - 1);
                }

                return fullPath;
            }
        }

        static bool IsLeadingFolder(string folder, string path)
        {
            return path.StartsWith(folder, StringComparison.OrdinalIgnoreCase) &&
                (path.Length == folder.Length || path[folder.Length] == System.IO.Path.DirectorySeparatorChar);
        }

        public static string GetRelativePath(string fullPath, string basePath)
        {
            return GetRelativePath(fullPath, basePath, false);
        }

        public static string GetRelativePath(string fullPath, bool includePoint)
        {
            return GetRelativePath(fullPath, Environment.CurrentDirectory, includePoint);
        }

        public static string GetRelativePath(string fullPath)
        {
            return GetRelativePath(fullPath, Environment.CurrentDirectory, false);
        }

        public static string GetTempName(string filename)
        {
            // Puts "~" at the front of the extension: "scene.xaml" becomes "scene.~xaml", and
            // "scene" becomes "scene.~".
            string ext = "~" + System.IO.Path.GetExtension(filename).TrimStart('.');
            return System.IO.Path.ChangeExtension(filename, ext);
        }
    }
}
