/*
 * Reads a database file's version label from a 32-bit value stored at byte offset 16.
 */
using System.IO;

namespace DORLANIA.Sqlce
{
    /// <summary>
    /// Class for undocumented Sql Server 2005 Mobile Edition(ce) functions.
    /// </summary>
    public class UndocumentedFunctions
    {
        /// <summary>
        /// Returns the version of Sql ce database
        /// </summary>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        public static string GetCeVersion(string strFileName)
        {
            string str = "Unknown";
            FileStream fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            // BinaryReader reads the value little-endian. A file shorter than 20 bytes makes
            // ReadInt32 throw EndOfStreamException to the caller, and a missing file throws from
            // the FileStream constructor.
            fs.Seek(16, SeekOrigin.Begin);

            switch (br.ReadInt32())
            {
                case 0x73616261:
                    str = "2.0";
                    break;

                case 0x2DD714:
                    str = "3.0";
                    break;

                case 0x357B9D:
                    str = "3.5";
                    break;

                case 0x357DD9:
                    str = "3.5 Sp1";
                    break;

                // Any value other than the four listed gives Unknown version, so the initial
                // Unknown is never returned.
                default:
                    str = "Unknown version";
                    break;
            }

            br.Close();
            fs.Close();

            return str;
        }
    }
}
