/*
 * Screenshots at the screen's own size. Each shot is written as a new file: the path prefix, the
 * time it was taken and the extension; the folder is made when missing.
 */
using System;
using System.IO;
using UnityEngine;

namespace Unity.Tools
{
    public static class ScreenShotsTool
    {
        /// <summary>
        /// Reads the screen into a texture of its size and writes it as PNG to
        /// pathPrefix + time + "." + ext; returns the file written.
        /// </summary>
        public static string ShotRealSize(string pathPrefix, string ext)
        {
            var file = Path.GetFullPath(string.Format("{0}{1:yyyyMMdd_HHmmss_fff}.{2}", pathPrefix, DateTime.Now, ext));
            Directory.CreateDirectory(Path.GetDirectoryName(file));

            var texture = new Texture2D(Screen.width, Screen.height);
            texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            texture.Apply();
            File.WriteAllBytes(file, texture.EncodeToPNG());

            return file;
        }
    }
}
