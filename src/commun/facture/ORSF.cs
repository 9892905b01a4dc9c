/*
 * Holds a record format's type letter, its length and an alternate length, all set by
 * ORSFType.Typage. ENTETE is the line length that, together with type "X", marks a header line.
 */
using System;

namespace commun.facture
{
	/// <summary>
	/// Summary description for ORSF.
	/// </summary>
	public class ORSF
	{
		public const int ENTETE = 59;
		private string Type;
		private int Longueur;
		private int LongueurSus;

		public ORSF()
		{
		}

		public string sFmt
		{
			get{return(Type);}
			set{Type = value;}
 		}

		public int iLong
		{
			get{return(Longueur);}
			set{Longueur = value;}
		}

		public int iLongSus
		{
			get{return(LongueurSus);}
			set{LongueurSus = value;}
		}
	}
}
