/*
 * Writes an embedded resource to a file named IMAGE in a folder under the user's roaming
 * application data, and exposes that folder as drive A:. The constructor creates the folder and
 * writes the file. MountDiskFoin rewrites the file before mapping, and UnMountDiskFoin unmaps the
 * drive and deletes the file.
 */
using System;
using System.Text;
using System.IO;
using MapFolder;


namespace traitement
{
    /// <summary>
    /// Classe de création et mount de l'image foin
    /// </summary>
    public class VirtualFoin
    {
        string fichierimage;
        string repfoin;

        /// <summary>
        /// Constructeur
        /// </summary>
        public VirtualFoin()
        {
            try
            {
                // The folder is created on first use, and later constructions reuse it.
                repfoin = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\QUATEVIA\PREFACE\foin";
                if (!Directory.Exists(repfoin))
                {
                    Directory.CreateDirectory(repfoin);
                }
                fichierimage = repfoin + @"\IMAGE";
                CopyImageFoin();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Classe de recuperation du fichier(resource DLL) en byte
        /// </summary>
        /// <param name="resourceName"></param>
        /// <returns>tableau de byte</returns>
        public static byte[] GetResource(string resourceName)
        {
            System.Reflection.Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            BinaryReader reader = null;
            try
            {
                reader = new BinaryReader(thisExe.GetManifestResourceStream(resourceName), System.Text.Encoding.Default);
                // At most the first 5000 bytes of the resource are returned. A missing resource
                // gives a null stream, which the BinaryReader constructor rejects.
                return reader.ReadBytes(5000);
            }
            catch
            {
                throw;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Methode de copie du fichier image de la dll en fichier sur le disque dur
        /// </summary>
        private void CopyImageFoin()
        {
            FileStream issu = null;
            BinaryWriter binWriter = null;
            try
            {
                // FileMode.Create overwrites any image left by an earlier run.
                issu = new FileStream(fichierimage, FileMode.Create);
                binWriter = new BinaryWriter(issu, Encoding.Default);
                binWriter.Write(GetResource("moduleRSF.Image"));
            }
            catch
            {
                throw;
            }
            finally
            {
                if (issu != null)
                    issu.Close();
                if (binWriter != null)
                    binWriter.Close();
            }
        }

        /// <summary>
        /// Methode de montage de disque virtuel
        /// </summary>
        /// <returns></returns>
        public bool MountDiskFoin()
        {
            try
            {
                // The image is written again before mapping, so the file exists even after an
                // earlier unmount deleted it.
                CopyImageFoin();
                // Returns whatever MapFolderToDrive reports for mapping the folder to A:.
                return VolumeFunctions.MapFolderToDrive("A:", repfoin);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Methode de demontage de disque virtuel
        /// </summary>
        public void UnMountDiskFoin()
        {
            try
            {
                VolumeFunctions.UnmapFolderFromDrive("A:", repfoin);
            }
            catch
            {
                throw;
            }
            finally
            {
                // The image file is deleted even when unmapping throws.
                File.Delete(fichierimage);
            }
        }
    }
}
