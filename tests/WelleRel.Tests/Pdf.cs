/*
 * Writes a rendered PDF to a temporary file, runs a poppler tool on it and returns whatever the
 * tool prints.
 */
using System.Diagnostics;
using System.IO;

namespace WelleRel.Tests
{
    // Reads a rendered PDF back with poppler-utils.
    public static class Pdf
    {
        public static string Text(MemoryStream pdf, int page = 0)
        {
            // Page 0 extracts every page, while a positive page sets both the first and the last
            // page to it. The trailing - sends the text to standard output.
            return Run("pdftotext", "-layout" + (page > 0 ? " -f " + page + " -l " + page : "") + " {0} -", pdf);
        }

        public static string Info(MemoryStream pdf)
        {
            return Run("pdfinfo", "{0}", pdf);
        }

        private static string Run(string tool, string arguments, MemoryStream pdf)
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, pdf.ToArray());
            ProcessStartInfo start = new ProcessStartInfo(tool, string.Format(arguments, path))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(start))
            {
                // Standard output is read to the end before waiting, so a large output cannot fill
                // the pipe and stall the tool.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                File.Delete(path);
                return output;
            }
        }
    }
}
