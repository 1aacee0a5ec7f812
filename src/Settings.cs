using System;
using System.IO;
using System.Xml.Serialization;

namespace Spacewar
{
    /// <summary>
    /// Settings read from an XML file beside the executable. MediaPath is relative to the
    /// executable's folder, because content is opened through TitleContainer, and ends with a
    /// separator, because asset names are appended to it.
    /// </summary>
    public class Settings
    {
        public string MediaPath;
        public string WindowTitle;

        public static Settings Load(string fileName)
        {
            using (FileStream stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, fileName)))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                return (Settings)serializer.Deserialize(stream);
            }
        }
    }
}
