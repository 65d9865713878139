using System;
using System.IO;
using GARRORIO.Common;

namespace GARRORIO.Framework.Classes
{
    /// <summary>
    /// Klasse for hjælp til ifht. fil og binære dokumenter.
    /// </summary>
    public class StreamHelper
    {
        /// <summary>
        /// Den aktuelle sti til arbejdsmappen.
        /// </summary>
        public string CurrentPath { get; protected set; }

        /// <summary>
        /// Den aktuelle rod til programmet der køres.
        /// </summary>
        private string RootPath { get; set; }

        /// <summary>
        /// En tildeling af en rodsti til programmet der køres. 
        /// </summary>
        /// <param name="rootPath">Den aktuelle rod til programmet der køries</param>
        public StreamHelper(string rootPath)
        {
            // A null root is accepted, but any relative file name then makes Path.Combine throw
            // ArgumentNullException.
            RootPath = rootPath;
        }

        /// <summary>
        /// En tildeling til en rodsti og en understi til mappen der indeholder de oplysningerne som programmet skal anvende.
        /// </summary>
        /// <param name="rootPath">Rodstien til programmets mappe.</param>
        /// <param name="subpath">Stien til den undermappe som indeholder de oplysninger som programmet skal anvende.</param>
        public StreamHelper(string rootPath, string subpath)
        {
            RootPath = Path.Combine(rootPath, subpath);
        }
        /// <summary>
        /// Integritetstjektet, at der er angivet et validt filnavn.
        /// </summary>
        /// <param name="fileName">Navnet på filen der skal tjekkes.</param>
        /// <returns>Den fulde sti til filen. Mappen til filen oprettes, hvis den ikke findes.</returns>
        public string CheckFileName(string fileName)
        {
            string fileNameResult = fileName;
            // A rooted path ignores RootPath completely.
            if (!Path.IsPathRooted(fileName))
            {
                fileNameResult = Path.Combine(RootPath, fileNameResult);
            }
            // ".." segments are resolved. With root C:\App\Data, "..\x.txt" becomes C:\App\x.txt.
            fileNameResult = Path.GetFullPath(fileNameResult);
            string path = Path.GetDirectoryName(fileNameResult);

            // The directory is created as a side effect on every call, including calls made for
            // reading.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return fileNameResult;
        }

        /// <summary>
        /// Skriver bufferarrayet ind i en fil, hvor det tidligere binære indhold bevares og bufferen tilføjes til sidst.
        /// </summary>
        /// <param name="outputFileName"></param>
        /// <param name="buffer"></param>
        public void AppendFile(string outputFileName, byte[] buffer)
        {
            // Append mode creates the file if it is missing and keeps any existing bytes.
            FileStream fStr = new FileStream(CheckFileName(outputFileName), FileMode.Append);
            fStr.Write(buffer, 0, buffer.Length);
            fStr.Close();
        }

        /// <summary>
        /// Skriver bufferarrayet ind i en fil, hvor det tidligere indhold bliver overskrevet.
        /// </summary>
        /// <param name="outputFileName"></param>
        /// <param name="buffer"></param>
        public void WriteFile(string outputFileName, byte[] buffer)
        {
            string fileName = CheckFileName(outputFileName);
            try
            {
                // Create mode truncates an existing file.
                FileStream fStr = new FileStream(fileName, FileMode.Create);
                fStr.Write(buffer, 0, buffer.Length);
                fStr.Close();
            }
            catch (FileNotFoundException ffne)
            {
                // A missing file is only logged. Other IO exceptions propagate to the caller.
                ExceptionLogging.Log(ffne);
            }
        }

        /// <summary>
        /// Læser filen angives af filnavnet og returnerer det binære indhold i byte-arrayet
        /// </summary>
        /// <param name="inputFileName"></param>
        /// <returns></returns>
        public byte[] ReadFile(string inputFileName)
        {
            string fileName = CheckFileName(inputFileName);
            byte[] content = null;

            try
            {
                // FileShare.Read lets other readers open the file at the same time.
                FileStream fStr = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                content = new byte[fStr.Length];
                fStr.Read(content, 0, content.Length);
                fStr.Close();
            }
            catch (FileNotFoundException ffne)
            {
                ExceptionLogging.Log(ffne);
            }
            catch (FileLoadException fle)
            {
                ExceptionLogging.Log(fle);
            }

            // Null when the file is missing or could not be loaded, so callers must check.
            return content;
        }

        /// <summary>
        /// Henter returnerer en mappe ud som indeholder en rapporteringsskabelon eller en plugin-installationspakke.
        /// </summary>
        public DirectoryInfo GetFolderItem(string workPath)
        {
            // The base is the application directory plus "SSRS", not RootPath. CurrentPath keeps
            // the relative workPath.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SSRS");
            CurrentPath = workPath;
            return new DirectoryInfo(Path.Combine(path, workPath));
        }

        /// <summary>
        /// Hent listen med kataloger i ét katalogniveau.
        /// </summary>
        /// <returns></returns>
        public DirectoryInfo[] GetFolderItems(string path)
        {
            // Lists the immediate subdirectories of the SSRS folder and resets CurrentPath to an
            // empty string.
            return GetFolderItem("").GetDirectories();
        }
    }
}
