/*
 * Fixed-width layout constants for billing records, one group per record letter: base classes hold
 * field lengths, and SSR and MCO subclasses hold field start positions. A second set with the
 * suffix 2008 repeats the same groups with a different layout. ORSF, ORSFType and ORSFType2008
 * read the first character of a line to give its record type and length. All values are public
 * static non-readonly fields, so any code can change them at run time. In the anonymisation code
 * the POS values are passed straight to Substring as zero-based start indexes, except the sequence
 * number, which adds 1.
 */
using System;

namespace commun.facture
{
	/// <summary>
	/// Description résumée de Fmt_Duree_Sejour.
	/// </summary>
	public class OFmtRSF_A
	{
		/// <summary>
		/// The FINESS field is LG_FINESS (9) characters long, starting at POS_FINESS.
		/// </summary>
		public static int POS_FINESS=1;
		public static int POS_NUM_ENTREE=10;
		/// <summary>
		/// Length of the administrative stay number; no position for it is defined in this base
		/// class.
		/// </summary>
		public static int LG_NUMADMINSEJ=20;
		public static int LG_NUM_SECU=13;
		public static int LG_FINESS=9;
		public static int LG_DATE=8;
		/// <summary>
		/// The sex field is a single character.
		/// </summary>
		public static int LG_SEXE=1;


		public OFmtRSF_A()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Duree_Sejour_SSR.
	/// </summary>
	public class OFmtRSF_A_SSR : OFmtRSF_A
	{
		/// <summary>
		/// SSR layout: the secu number, birth date and sex positions (21, 53, 19) are each two more
		/// than the MCO ones (19, 51, 17).
		/// </summary>
		public static int LG_NUM_ENTREE=9;
		public static int POS_NUMADMINSEJ=10;
		public static int POS_NUM_SECU=21;
		public static int POS_DAT_NAIS=53;
		public static int POS_SEXE=19;
		public OFmtRSF_A_SSR()			
		{
		}
	}

	public class OFmtRSF_A_MCO : OFmtRSF_A
	{
		/// <summary>
		/// MCO entry number is 7 wide. The sequence number is 8 wide and starts at 10, the same as
		/// the base POS_NUM_ENTREE.
		/// </summary>
		public static int LG_NUM_ENTREE=7;
		public static int POS_NUM_SECU=19;
		public static int POS_DAT_NAIS=51;
		public static int POS_SEXE=17;
		public static int LG_NUM_SEQUENTIEL=8;
		public static int POS_NUM_SEQUENTIEL=10;

		public OFmtRSF_A_MCO()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement.
	/// </summary>
	public class OFmtRSF_B
	{
		/// <summary>
		/// Every record group in this file uses an 8-character date.
		/// </summary>
		public static int LG_DATE=8;

		public OFmtRSF_B()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement_SSR.
	/// </summary>
	public class OFmtRSF_B_SSR : OFmtRSF_B
	{
		/// <summary>
		/// The end date starts at 48 = 40 + LG_DATE, so the two dates are adjacent.
		/// </summary>
		public static int POS_DAT_ENT=40;
		public static int POS_DAT_FIN=48;

		public OFmtRSF_B_SSR()
		{
		}
	}
	
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement.
	/// </summary>
	public class OFmtRSF_I
	{
		public static int LG_DATE=8;

		public OFmtRSF_I()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Fmt_Diagnostic_Etablissement_SSR.
	/// </summary>
	public class OFmtRSF_I_SSR : OFmtRSF_I
	{
		/// <summary>
		/// The end date starts at 43 = 35 + LG_DATE, so the two dates are adjacent.
		/// </summary>
		public static int POS_DAT_ENT=35;
		public static int POS_DAT_FIN=43;

		public OFmtRSF_I_SSR()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement.
	/// </summary>
	public class OFmtRSF_P
	{
		public static int LG_DATE=8;

		public OFmtRSF_P()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement_SSR.
	/// </summary>
	public class OFmtRSF_P_SSR : OFmtRSF_P
	{
		/// <summary>
		/// Single act date at 35, 8 characters long.
		/// </summary>
		public static int POS_DAT_ACT=35;

		public OFmtRSF_P_SSR()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement.
	/// </summary>
	public class OFmtRSF_H
	{
		public static int LG_DATE=8;

		public OFmtRSF_H()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement_SSR.
	/// </summary>
	public class OFmtRSF_H_SSR : OFmtRSF_H
	{
		/// <summary>
		/// Single act date at 35, the same offset as the P records.
		/// </summary>
		public static int POS_DAT_ACT=35;
		public OFmtRSF_H_SSR()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement.
	/// </summary>
	public class OFmtRSF_C
	{
		public static int LG_DATE=8;
		/// <summary>
		/// The refund amount is 6 characters wide here and 7 in the 2008 layout.
		/// </summary>
		public static int LG_MT_RMBT_AMC=6;

		public OFmtRSF_C()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement_SSR.
	/// </summary>
	public class OFmtRSF_C_SSR : OFmtRSF_C
	{
		/// <summary>
		/// SSR act date at 41; in the MCO layout it is at 39.
		/// </summary>
		public static int POS_DAT_ACT=41;
		
		public OFmtRSF_C_SSR()
		{
		}
	}

	public class OFmtRSF_C_MCO : OFmtRSF_C
	{
		public static int POS_DAT_ACT=39;
		/// <summary>
		/// The MCO refund amount of LG_MT_RMBT_AMC (6) characters starts at 93.
		/// </summary>
		public static int POS_MT_RMBT_AMC=93;

		public OFmtRSF_C_MCO()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement.
	/// </summary>
	public class OFmtRSF_M
	{
		public static int LG_DATE=8;
		/// <summary>
		/// Each tooth field is 2 characters long.
		/// </summary>
		public static int LG_DENT=2;
		
		public OFmtRSF_M()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement_SSR.
	/// </summary>
	public class OFmtRSF_M_SSR : OFmtRSF_M
	{
		public static int POS_DAT_ACT=40;
		
		public OFmtRSF_M_SSR()
		{
		}
	}

	public class OFmtRSF_M_MCO : OFmtRSF_M
	{
		public static int POS_DAT_ACT=38;
		/// <summary>
		/// The first tooth field starts at 68; no further tooth positions are defined.
		/// </summary>
		public static int POS_DENT_1=68;

		public OFmtRSF_M_MCO()
		{
		}
	}
}
/*******************************************************************************/
/*******************************************************************************/
namespace commun.facture
{
	/// <summary>
	/// Description résumée de Fmt_Duree_Sejour.
	/// </summary>
	public class OFmtRSF_A2008
	{
		/// <summary>
		/// Same names as the first set; here the entry number starts at 30 instead of 10.
		/// </summary>
		public static int POS_FINESS=1;
		public static int POS_NUM_ENTREE=30;
		public static int LG_NUMADMINSEJ=20;
		public static int LG_NUM_SECU=13;
		public static int LG_FINESS=9;
		public static int LG_DATE=8;
		public static int LG_SEXE=1;


		public OFmtRSF_A2008()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Duree_Sejour_SSR.
	/// </summary>
	public class OFmtRSF_A_SSR2008 : OFmtRSF_A2008
	{
		public static int LG_NUM_ENTREE=9;
		public static int POS_NUMADMINSEJ=9;
		public static int POS_NUM_SECU=21;
		public static int POS_DAT_NAIS=53;
		public static int POS_SEXE=19;
		public OFmtRSF_A_SSR2008()			
		{
		}
	}

	/// <summary>
	/// Offsets read by the anonymisation: sex at 10, secu number at 12 (13 characters, so 12–24),
	/// birth date at 47 (8 characters, so 47–54), and sequence number at 30.
	/// </summary>
	public class OFmtRSF_A_MCO2008 : OFmtRSF_A2008
	{
		public static int LG_NUM_ENTREE=9;
		public static int POS_NUM_SECU=12;
		public static int POS_DAT_NAIS=47;
		public static int POS_SEXE=10;
		public static int LG_NUM_SEQUENTIEL=8;
		public static int POS_NUM_SEQUENTIEL=30;

		public OFmtRSF_A_MCO2008()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement.
	/// </summary>
	public class OFmtRSF_B2008
	{
		public static int LG_DATE=8;

		public OFmtRSF_B2008()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement_SSR.
	/// </summary>
	public class OFmtRSF_B_SSR2008 : OFmtRSF_B2008
	{
		public static int POS_DAT_ENT=40;
		public static int POS_DAT_FIN=48;

		public OFmtRSF_B_SSR2008()
		{
		}
	}
	
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement.
	/// </summary>
	public class OFmtRSF_I2008
	{
		public static int LG_DATE=8;

		public OFmtRSF_I2008()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Fmt_Diagnostic_Etablissement_SSR.
	/// </summary>
	public class OFmtRSF_I_SSR2008 : OFmtRSF_I2008
	{
		public static int POS_DAT_ENT=35;
		public static int POS_DAT_FIN=43;

		public OFmtRSF_I_SSR2008()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement.
	/// </summary>
	public class OFmtRSF_P2008
	{
		public static int LG_DATE=8;

		public OFmtRSF_P2008()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement_SSR.
	/// </summary>
	public class OFmtRSF_P_SSR2008 : OFmtRSF_P2008
	{
		public static int POS_DAT_ACT=35;

		public OFmtRSF_P_SSR2008()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement.
	/// </summary>
	public class OFmtRSF_H2008
	{
		public static int LG_DATE=8;

		public OFmtRSF_H2008()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement_SSR.
	/// </summary>
	public class OFmtRSF_H_SSR2008 : OFmtRSF_H2008
	{
		public static int POS_DAT_ACT=35;
		public OFmtRSF_H_SSR2008()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement.
	/// </summary>
	public class OFmtRSF_C2008
	{
		public static int LG_DATE=8;
		/// <summary>
		/// The amount is one character wider than in the first layout (7 against 6).
		/// </summary>
		public static int LG_MT_RMBT_AMC=7;

		public OFmtRSF_C2008()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement_SSR.
	/// </summary>
	public class OFmtRSF_C_SSR2008 : OFmtRSF_C2008
	{
		public static int POS_DAT_ACT=41;
		
		public OFmtRSF_C_SSR2008()
		{
		}
	}

	public class OFmtRSF_C_MCO2008 : OFmtRSF_C2008
	{
		/// <summary>
		/// In the 2008 MCO layout the act date moves from 39 to 45 and the amount from 93 to 103.
		/// </summary>
		public static int POS_DAT_ACT=45;
		public static int POS_MT_RMBT_AMC=103;

		public OFmtRSF_C_MCO2008()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement.
	/// </summary>
	public class OFmtRSF_M2008
	{
		public static int LG_DATE=8;
		public static int LG_DENT=2;
		
		public OFmtRSF_M2008()
		{
		}
	}
	/// <summary>
	/// Description résumée de Fmt_Diagnostic_Etablissement_SSR.
	/// </summary>
	public class OFmtRSF_M_SSR2008 : OFmtRSF_M2008
	{
		public static int POS_DAT_ACT=40;
		
		public OFmtRSF_M_SSR2008()
		{
		}
	}

	public class OFmtRSF_M_MCO2008 : OFmtRSF_M2008
	{
		/// <summary>
		/// In the 2008 MCO layout the act date moves from 38 to 42 and the first tooth from 68 to
		/// 72.
		/// </summary>
		public static int POS_DAT_ACT=42;
		public static int POS_DENT_1=72;

		public OFmtRSF_M_MCO2008()
		{
		}
	}
}

/*******************************************************************************/
/*******************************************************************************/


namespace commun.facture
{
	/// <summary>
	/// Classe relative à un enregistrement du RSF standard
	/// </summary>
	public class ORSF
	{
		/// <summary>
		/// Record type letter, or "X" when the letter is not recognised.
		/// </summary>
		private string Type;
		/// <summary>
		/// Length of the header line. The anonymisation skips a first line that has this length and
		/// an unknown type.
		/// </summary>
		public const int ENTETE=59;
		private int Longueur;
		/// <summary>
		/// In ORSFType this is the record length plus 2 for every known type (e.g. A: 140 → 142).
		/// </summary>
		private int LongueurSus;
		private int OffSet;
		
		public ORSF()
		{
		}
		/// <summary>
		/// Type de l'enregistrement
		/// </summary>
		public string sFmt
		{
			get{return Type;}
			set{Type=value;}
		}
		/// <summary>
		/// Longueur de l'enregistrement
		/// </summary>
		public int iLong
		{
			get{return Longueur;}
			set{Longueur=value;}
		}
		/// <summary>
		/// Longueur de l'enregistrement+suspens
		/// </summary>
		public int iLongSus
		{
			get{return LongueurSus;}
			set{LongueurSus=value;}
		}
		/// <summary>
		/// Adresse de l'enregistrement
		/// </summary>
		public int iOffset
		{
			get{return OffSet;}
			set{OffSet=value;}
		}
}
	/// <summary>
	/// Description résumée de e_RSF_Type.
	/// </summary>
	public class ORSFType : ORSF
	{
		public ORSFType()
		{
		}
		/// <summary>
		/// Récupération du type d'enregistrement à partir du premier octet
		/// </summary>
		/// <param name="sType">Premier octet d'enregistrement </param>
		public void Typage(string sType)
		{
			// Matching ignores case. Any letter other than A, B, C, I, M, P or H gives type "X"
			// with both lengths 0.
			switch(sType.ToUpper())
			{
				case "A"://Racine administratif
					sFmt="A";
					iLong=140;
					iLongSus=142;
					break;
				case "B"://Diagnostic établissement principal
					sFmt="B";
					iLong=130;
					iLongSus=132;
					break;
				case "C"://Detail RUM
					sFmt="C";
					iLong=110;
					iLongSus=112;
					break;
				case "I"://Actes
					sFmt="I";
					iLong=64;
					iLongSus=66;
					break;
				case "M"://Diagnostic associé
					sFmt="M";
					iLong=100;
					iLongSus=102;
					break;
				case "P"://Prestation inter-établissement
					sFmt="P";
					iLong=99;
					iLongSus=101;
					break;
				case "H"://Donnée d'hospitalisation à domicile
					sFmt="H";
					iLong=80;
					iLongSus=82;
					break;
				default:
					sFmt="X";
					iLong=0;
					iLongSus=iLong;
					break;
			}
		}
	}
	/*******************************************************************************/
	/*******************************************************************************/
	/// <summary>
	/// Description résumée de e_RSF_Type.
	/// </summary>
	public class ORSFType2008 : ORSF
	{
		public ORSFType2008()
		{
		}
		/// <summary>
		/// Récupération du type d'enregistrement à partir du premier octet
		/// </summary>
		/// <param name="sType">Premier octet d'enregistrement </param>
		public void Typage(string sType)
		{
			// Sets only sFmt and iLong, never iLongSus, so iLongSus stays 0 on a fresh instance.
			// Lengths differ from ORSFType for A (136 against 140), B (110 against 130) and M (104
			// against 100).
			switch(sType.ToUpper())
			{
				case "A"://Racine administratif
					sFmt="A";
					iLong=136;
					break;
				case "B"://Diagnostic établissement principal
					sFmt="B";
					iLong=110;
					break;
				case "C"://Detail RUM
					sFmt="C";
					iLong=110;
					break;
				case "I"://Actes
					sFmt="I";
					iLong=64;
					break;
				case "M"://Diagnostic associé
					sFmt="M";
					iLong=104;
					break;
				case "P"://Prestation inter-établissement
					sFmt="P";
					iLong=99;
					break;
				case "H"://Donnée d'hospitalisation à domicile
					sFmt="H";
					iLong=80;
					break;
				// Unknown letters give "X" with length 0, as in ORSFType.
				default:
					sFmt="X";
					iLong=0;
					break;
			}
		}

	}
}
