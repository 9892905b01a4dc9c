// Stand-in for the GestionArchivePOP library (ePOPArchive), which builds the archive handed to
// the sending tool: a zip at ArchiveFilePath holding the added files and description.xml, which
// lists the archive's fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;

namespace GestionArchivePop
{
	public class ePOPArchive
	{
		public string Annee, Finess, Periode, ArchiveFilePath, ApplicationCible, ChampPMSI, TypeArchive, Statut,
			ApplicationGeneratrice, SignatureApplicationGeneratrice, ArchiveID, NbPartiesArchive, NumeroArchive, DatafileName;
		List<string> Fichiers = new List<string>();

		public void ajoutFichier(string sFichier)
		{
			Fichiers.Add(sFichier);
		}

		public void construitArchive()
		{
			using (ZipArchive zip = ZipFile.Open(ArchiveFilePath, ZipArchiveMode.Create))
			{
				foreach (string sFichier in Fichiers)
				{
					string[] sParties = sFichier.Split('\\', '/');
					zip.CreateEntryFromFile(sFichier, sParties[sParties.Length - 1]);
				}
				using (XmlWriter xml = XmlWriter.Create(zip.CreateEntry("description.xml").Open(), new XmlWriterSettings { Indent = true }))
				{
					xml.WriteStartElement("archive");
					foreach (System.Reflection.FieldInfo champ in GetType().GetFields())
						if (champ.FieldType == typeof(string))
							xml.WriteElementString(champ.Name, (string)champ.GetValue(this));
					xml.WriteEndElement();
				}
			}
		}
	}
}
