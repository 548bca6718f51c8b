// Stand-in for the maker's chromatogram library, which cannot be had here: reads chromatogram and
// method files, each the XML that XmlSerializer writes for a ChromatogramPackage.
using System;
using System.IO;
using System.Xml.Serialization;
using Rennodex.Chromatogram.Model;

namespace Rennodex.Chromatogram.Manager
{
    public static class ChromatogramPackageSerializer
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(ChromatogramPackage));

        /// <summary>
        /// Properties of the file at path, or null when the file cannot be read.
        /// </summary>
        public static ChromatogramProperties Properties(string path)
        {
            try
            {
                return Deserialize(path, ChromatogramPackageDepth.Peaks).Properties;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the whole package, whatever the depth flags.
        /// </summary>
        public static ChromatogramPackage Deserialize(string path, ChromatogramPackageDepth depth)
        {
            using (var stream = File.OpenRead(path))
            {
                return (ChromatogramPackage)Serializer.Deserialize(stream);
            }
        }
    }
}
