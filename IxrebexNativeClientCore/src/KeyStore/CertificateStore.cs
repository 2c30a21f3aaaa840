/*
 * Lists the certificates found in HTML backup files in one folder, by default .oces under the user
 * profile. Each listing rescans the folder. Files that fail to parse are written to standard error
 * and left out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ixrebex.NativeClientCore.KeyStore
{
    public class CertificateStore
    {
        private readonly DirectoryInfo folder;

        public CertificateStore(DirectoryInfo folder)
        {
            this.folder = folder;
        }

        public CertificateStore()
        {
            var userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            folder = new DirectoryInfo(Path.Combine(userProfile, ".oces"));
        }

        public IList<CertificateEntry> ListCertificates()
        {
            if (!folder.Exists)
            {
                return new List<CertificateEntry>();
            }

            // Only the exact extension .html is read, so .pfx or .p12 files in the folder are not
            // listed.
            return folder.GetFiles().Where(f => f.Extension == ".html").Select(ReadFile).Where(entry => entry != null).ToList();
        }

        private static CertificateEntry ReadFile(FileInfo htmlFile)
        {
            try
            {
                return BackupReader.OpenFile(htmlFile.FullName).CertificateEntry;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return null;
            }
        }

        public CertificateEntry GetEntry(string thumbprint)
        {
            // Rescans the folder on each call and returns null when no thumbprint matches. Entries
            // hold lowercase thumbprints.
            return ListCertificates().FirstOrDefault(e => e.Thumbprint == thumbprint);
        }
    }
}
