/*
 * Reads and writes an object of the given type as XML with XmlSerializer. Neither method throws:
 * any failure, such as a missing file or malformed XML, is shown in an error message box, after
 * which Load returns the type's default (null for a class) and Save simply returns. The finally
 * blocks close the reader or writer on every path, including after the message box.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Linq.Expressions;

using HtmlAgilityPack;
using static TELTEFEN.Lib;
using Id3Lib;

namespace TELTEFEN
{
    public class GenericSerialization<TypeToBeSerialized>
    {
        public static TypeToBeSerialized Load(string FileName)
        {
            StreamReader rdr = null;
            try
            {
                rdr = new StreamReader(FileName);

                XmlSerializer serializer =
                            new XmlSerializer(typeof(TypeToBeSerialized));

                return (TypeToBeSerialized)serializer.Deserialize(rdr);
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format("Could not load {0} - Error text: {1}",
                                        FileName, e.Message),
                                    "Download Archived Magazines",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                // For ConfigData this is null, which LoadParms replaces with an empty ConfigData.
                return default;
            }
            finally
            {
                if (rdr != null)
                    rdr.Close();
            }
        }

        public static void Save(string FileName, TypeToBeSerialized obj)
        {
            StreamWriter writer = null;
            try
            {
                // Creates or overwrites the file, so an existing config is truncated before
                // serialization begins.
                writer = new StreamWriter(FileName);

                XmlSerializer serializer =
                            new XmlSerializer(typeof(TypeToBeSerialized));

                serializer.Serialize(writer, obj);
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format("Error ({0}) saving {1}",
                                        e.Message, FileName),
                                    "Download Archived Magazines",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }
    }
}
