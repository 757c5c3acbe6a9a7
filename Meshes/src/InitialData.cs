using System;
using Microsoft.WindowsMobile.DirectX;

using System.IO;
using System.Xml.Serialization;

namespace Meshes {
    public class InitialData
    {
        public string leftFile;
        public string rightFile;
        public string netName;
        public string userId;
        public bool helpInput = false;
        public bool helpGaller = false;
        public bool helpCamera = false;
        public bool helpIti = false;
        public bool helpNet = false;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create the instance while
        /// deserializing.
        /// </summary>
        public InitialData()
        {
        }

        public static InitialData LoadInitialData()
        {
            InitialData initial = new InitialData();
            // Any failure, such as a missing file or malformed XML, is swallowed, so the caller
            // gets the default instance with null strings and false flags.
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(InitialData));
                using (TextReader reader = new StreamReader( ClassTool.GetFullPath("data\\user.xml") ))
                {
                    initial = (InitialData)serializer.Deserialize(reader);
                }
            }
            catch (Exception)
            {
            }
            return initial;
        }

        public static void SaveInitialData(InitialData initialdata)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(InitialData));
            // Overwrites any existing file, and exceptions from opening or serializing propagate
            // to the caller.
            TextWriter writer = new StreamWriter( ClassTool.GetFullPath("data\\user.xml") );
            serializer.Serialize(writer, initialdata);
            writer.Close();
        }
    }
}
