using System;
using System.IO;

namespace EGISGatewayAddIn
{
    //The TempFile class creates a temporary file that is named with many random numbers.
    //Destructor automatically deletes the file when the application is closed.
    class TempFile
    {
        /// <summary>
        /// Only the file name is stored; the full path is rebuilt from the TEMP environment
        /// variable on each call.
        /// </summary>
        private string m_tempName;
        // One generator for all instances, so names made within one clock tick still differ.
        private static Random rnd = new Random();
        //To use, define a string and pass it the file name like so:   Dim MyTempFile As New TempFile("myTimeCrazyFilename", "mdb")
        public TempFile(string BaseName, string Extension)
        {
            // Adds a random number up to Int32.MaxValue, so base "Map" with extension "mdb" gives
            // a name such as "Map123456.mdb".
            string MyRandomNum = ((int)(rnd.NextDouble() * Int32.MaxValue)).ToString();
            m_tempName = BaseName + MyRandomNum + "." + Extension;
        }
        //For Destructor clean up
        ~TempFile()
        {
            DeleteTempFile();
        }

        public string TempFileName()
        {
            string temp = System.Environment.GetEnvironmentVariable("TEMP");
            return temp + "\\" + m_tempName;            
        }

        //Deletes the passed the temporary file
        private void DeleteTempFile()
        {
            try
            {
                // Deletes only if the file exists, so an instance whose file was never written
                // finalizes quietly.
                if(File.Exists(TempFileName()))
                    File.Delete(TempFileName());
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("An error occured while trying to delete a temporary file.");
            }
        }
    }
}
