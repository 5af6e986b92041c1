/*
 * Wraps XmlSerializer to load objects from XML files or strings and to save them as UTF-8 XML
 * text. The loaders treat a missing file, or a null or empty string, as absent input; they then
 * return a new instance from Activator.CreateInstance or a null/default value, as the caller
 * chooses. Present input is read by a serializer built for the requested type, and malformed XML
 * surfaces as the InvalidOperationException that Deserialize throws. Saving always goes through
 * SaveObjectToString, and SaveObjectToFile then writes that text.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.IO;

namespace Daldevel.Utils
{
    public static class SerializationUtils
    {
        public static object LoadObjectFromFile(string aFileName, Type aType)
        {
            // A missing file yields null.
            return LoadObjectFromFile(aFileName, aType, false);
        }


        public static T LoadObjectFromFile<T>(string aFileName)
        {
            return (T)LoadObjectFromFile(aFileName, typeof(T), false);
        }


        public static object LoadObjectFromFile(string aFileName, Type aType, bool aCreateAnInstanceIfNotExists)
        {
            // File.Exists also returns false for a null or empty path, so those take this branch
            // as well.
            if (!File.Exists(aFileName))
            {
                if (aCreateAnInstanceIfNotExists)
                    return Activator.CreateInstance(aType);

                return null;
            }

            XmlSerializer lSerializer = new XmlSerializer(aType);

            // Opened read-only. The using block closes the stream after Deserialize returns or
            // throws.
            using (FileStream lFileStream = new FileStream(aFileName, FileMode.Open, FileAccess.Read))
                return lSerializer.Deserialize(lFileStream);
        }


        public static T LoadObjectFromFile<T>(string aFileName, bool aCreateAnInstanceIfNotExists)
            where T : new()
        {
            if (!File.Exists(aFileName))
            {
                if (aCreateAnInstanceIfNotExists)
                    return (T)Activator.CreateInstance(typeof(T));

                // default(T) is null for a reference type T.
                return default(T);
            }

            XmlSerializer lSerializer = new XmlSerializer(typeof(T));

            using (FileStream lFileStream = new FileStream(aFileName, FileMode.Open, FileAccess.Read))
                return (T)lSerializer.Deserialize(lFileStream);
        }


        public static object LoadObjectFromString(string aString, Type aType, bool aCreateAnInstanceIfNotExists)
        {
            // An empty string is handled like a missing file.
            if (string.IsNullOrEmpty(aString))
            {
                if (aCreateAnInstanceIfNotExists)
                    return Activator.CreateInstance(aType);

                return null;
            }

            XmlSerializer lSerializer = new XmlSerializer(aType);

            using (MemoryStream lMemoryStream = new MemoryStream(Encoding.UTF8.GetBytes(aString)))
                return lSerializer.Deserialize(lMemoryStream);
        }


        public static T LoadObjectFromString<T>( string aString, bool aCreateAnInstanceIfNotExists )
            where T : new()
        {
            if( string.IsNullOrEmpty( aString ) )
            {
                if (aCreateAnInstanceIfNotExists)
                    return (T)Activator.CreateInstance(typeof(T));

                return default(T);
            }

            XmlSerializer lSerializer = new XmlSerializer(typeof(T));

            using (MemoryStream lMemoryStream = new MemoryStream(Encoding.UTF8.GetBytes(aString)))
                return (T)lSerializer.Deserialize(lMemoryStream);
        }


        public static void SaveObjectToFile( string aFileName, object aValue )
        {
            // The value is checked before the file name, so when both are missing the exception
            // names aValue.
            if( aValue == null )
                throw new ArgumentNullException( "aValue" );

            if( string.IsNullOrEmpty( aFileName ) )
                throw new ArgumentNullException( "aFileName" );

            string lResult = SaveObjectToString( aValue );

            // If serialization produced no text, no file is created or overwritten.
            if( string.IsNullOrEmpty( lResult ) )
                return;

            // Replaces any existing file. Encoding.UTF8 makes WriteAllText put a byte order mark
            // before the text.
            File.WriteAllText( aFileName, lResult, Encoding.UTF8 );
        }


        public static string SaveObjectToString( object aValue )
        {
            if( aValue == null )
                throw new ArgumentNullException( "aValue" );

            // Uses the value's runtime type, not its declared type, so a derived object is written
            // with all its own public members.
            XmlSerializer lSerializer = new XmlSerializer(aValue.GetType());

            XmlSerializerNamespaces lNamespaces = new XmlSerializerNamespaces();
            // With only an empty prefix mapped to the empty namespace, the root element is written
            // without the default xsi and xsd namespace declarations.
            lNamespaces.Add("", "");

            using( MemoryStream lMemoryStream = new MemoryStream() )
            {
                lSerializer.Serialize( lMemoryStream, aValue, lNamespaces );
                // XmlSerializer writes UTF-8 without a byte order mark to a stream, so the text
                // starts with the XML declaration.
                return Encoding.UTF8.GetString(lMemoryStream.ToArray());
            }
        }
    }
}
