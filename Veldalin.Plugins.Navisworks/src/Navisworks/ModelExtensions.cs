/*
 * Extension methods that classify a Navisworks model by its FileName and wrap it in a BimDocument.
 */
using Autodesk.Navisworks.Api;
using System.IO;

namespace Veldalin.Plugins.Navisworks
{
    internal static class ModelExtensions
    {
        public static bool IsVeldalinFile(this Model model)
        {
            return VeldalinFileUrl.IsVeldalinUrl(model.FileName);
        }

        /// <summary>
        /// Picks the richest source available: cached cloud info for a Veldalin url, then a
        /// FileInfo when the path exists on disk. Otherwise only the name is used, which also
        /// covers a Veldalin url that is missing from the cache.
        /// </summary>
        public static BimDocument ToBimDocument(this Model model)
        {
            if (model.IsVeldalinFile())
            {
                if (CloudDocumentCache.TryGetValue(model.FileName, out var info))
                {
                    return new BimDocument(info);
                }
            }
            else if (File.Exists(model.FileName))
            {
                return new BimDocument(new FileInfo(model.FileName));
            }

            return new BimDocument(model.FileName);
        }
    }
}
