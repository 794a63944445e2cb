/*
 * Small helpers: finding the add-in assembly's folder, wrapping long tooltip text into wider,
 * shorter blocks, and showing unexpected exceptions in a message box. Only the cached program path
 * is shared state.
 */
using System;
using System.Text;
using System.IO;   
using System.Windows.Forms;

namespace EGISGatewayAddIn
{    
    public static class GenUtil
    {
        private static string m_AddInPath = "";
        private const int maximumSingleLineTooltipLength = 100;

        public static string GetProgramPath()
        {
            // Computed once from the executing assembly's Location, then served from the cache; an
            // empty string means not yet computed.
            if (m_AddInPath == "") m_AddInPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            return m_AddInPath;

        }

        public static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI, so its path is unescaped (%20 back to a space) before
                // taking the folder.
                string codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(codeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }

        //Designed to parse a long string and insert additional newlines based on word boundaries.
        //Primary purpose is to insert additional increase width of multi-line tooltips while not lengthening the height.
        //Does not guarantee newlines such as the first item.
        public static string AddNewLinesForTooltip(string text)
        {
            if (text.Length < maximumSingleLineTooltipLength) return text;

            // Width grows with the square root of the length but never drops below 100: 400
            // characters give 20 times 2 = 40, raised to 100; 10000 characters give 200.
            int lineLength = (int)Math.Sqrt(text.Length) * 2;
            if (lineLength < maximumSingleLineTooltipLength) lineLength = maximumSingleLineTooltipLength;

            StringBuilder FormatedText = new StringBuilder();
            int offset = 0;
            for (int x = 0; x < text.Length; x++)
            {
                // Once a line holds lineLength characters, the next whitespace starts a new line;
                // it and any whitespace right after it are skipped, not copied.
                if (offset >= lineLength && char.IsWhiteSpace(text[x]))
                {
                    FormatedText.Append(System.Environment.NewLine);
                    offset = 0;
                }
                if (offset == 0)
                {
                    for(;x < text.Length && char.IsWhiteSpace(text[x]);x++);
                }

                if (x < text.Length)
                    FormatedText.Append(text[x]);
                offset += 1;
            }

            return FormatedText.ToString();
        }

        public static void ShowError(Exception pException)
        {
            System.Windows.Forms.MessageBox.Show("Oops, that wasn't supposed to happen. " + System.Environment.NewLine + System.Environment.NewLine + pException.ToString() + System.Environment.NewLine + System.Environment.NewLine + "Press Ctrl+C to copy this error message.", "An unexpected error has occurred in EGIS Gateway.");
        }

    }
}
