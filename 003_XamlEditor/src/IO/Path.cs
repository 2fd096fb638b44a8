using System;
using System.IO;

namespace XamlEditor.IO
{
    public static class Path
    {
        /// <summary>
        /// Comparison is case-insensitive because both paths are lowered, so the result is also
        /// returned in lower case.
        /// </summary>
        public static string GetRelativePath(string fullPath, string basePath, bool includePoint)
        {
            fullPath = fullPath.ToLower();
            basePath = basePath.ToLower();

            if (basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                basePath = basePath.Substring(0, basePath.Length - 1);
            if (fullPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                fullPath = fullPath.Substring(0, fullPath.Length - 1);

            // A substring test, not a prefix test. Replace removes every occurrence of basePath,
            // not only a leading one.
            if (fullPath.IndexOf(basePath) > -1)
            {
                if (includePoint) return fullPath.Replace(basePath, ".");
                else
                {
                    fullPath = fullPath.Replace(basePath, "");
                    if (fullPath.StartsWith(System.IO.Path.DirectorySeparatorChar.ToString())) fullPath = fullPath.Remove(0, 1);
                    return fullPath;
                }
            }
            else
            {
                string levelUp = "";
                string checkPath = basePath;
                // Climbs one folder at a time and adds "..\" for each level, until an ancestor is
                // found inside fullPath. For example, base c:\a\b and full c:\a\x give ..\x.
                int lastIndex = checkPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                // The loop stops before index 0, so a path with no common ancestor is returned
                // unchanged, as an absolute path.
                while (lastIndex > 0)
                {
                    checkPath = checkPath.Substring(0, lastIndex);
                    levelUp += ".." + System.IO.Path.DirectorySeparatorChar;
                    if (fullPath.IndexOf(checkPath) > -1)
                    {
                        if (fullPath == checkPath)
                            return fullPath.Replace(checkPath, levelUp.Substring(0, levelUp.Length - 1));
                        else
                            return fullPath.Replace(checkPath + (fullPath != checkPath ? System.IO.Path.DirectorySeparatorChar.ToString() : ""), levelUp);
                    }
                    else
                        lastIndex = checkPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar, checkPath.Length - 1);
                }

                return fullPath;
            }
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
            // Inserts "~" after the dot of the extension: "scene.xaml" becomes "scene.~xaml". A
            // file name with no extension throws here, because there is no index 1 to insert at.
            string ext = System.IO.Path.GetExtension(filename).Insert(1, "~");
            return System.IO.Path.ChangeExtension(filename, ext);
        }
    }
}
