/*
 * Reads a whole text file with the system default encoding and returns it as one string.
 */
using System.Text;

namespace velsavio.UserCenter.Tools
{
    public class FObject
    {
        public static string ReadFile(string file)
        {
            string ConfigString = "";
            System.IO.FileStream ConfigFileStream;
            // Opening happens before the try, so a missing or locked file throws to the caller,
            // while a failure during reading is swallowed and returns "".
            ConfigFileStream = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.IO.StreamReader ConfigFileReader = new System.IO.StreamReader(ConfigFileStream, System.Text.Encoding.Default);
            try
            {
                ConfigString = ConfigFileReader.ReadToEnd();
            }
            catch
            {
            }
            finally
            {
                ConfigFileStream.Flush();
                ConfigFileStream.Close();
                ConfigFileReader.Close();
            }
            return ConfigString;
        }
    }
}
