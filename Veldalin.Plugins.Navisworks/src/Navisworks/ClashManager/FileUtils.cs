/*
 * Loads and saves objects of an XML-serializable type as XML files, logging failures instead of
 * throwing them.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
    public static class FileUtils
    {
        public static T LoadAndDeserializeXMLFile<T>(string filepath)
            where T : new()
        {
            // A missing, unreadable or malformed file, or a null deserialization result, all yield
            // a new default T, so callers get an instance either way.
            if (File.Exists(filepath))
            {
                try
                {
                    // FileShare.ReadWrite lets the file be opened for reading even while another
                    // handle has it open for writing.
                    using (var fs = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        var deserializer = new XmlSerializer(typeof(T));
                        var toUpdate = (T)deserializer.Deserialize(fs);

                        if (toUpdate == null)
                        {
                            toUpdate = new T();
                        }

                        return toUpdate;
                    }
                }
                catch (Exception ex)
                {
                    PluginHost.Log.Error(ex, "Failed to load settings from XML file at {Filepath}", filepath);
                }
            }

            return new T();
        }

        public static bool SerializeAndSaveToXMLFile<T>(T modelToSave, string filepath)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                // FileMode.Create truncates an existing file or makes a new one. Any failure is
                // logged and reported as false.
                using (var writer = new FileStream(filepath, FileMode.Create, FileAccess.Write))
                {
                    serializer.Serialize(writer, modelToSave);
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex, "Failed to save XML settings file at {Filepath}", filepath);
                return false;
            }

            return true;
        }
    }
}
