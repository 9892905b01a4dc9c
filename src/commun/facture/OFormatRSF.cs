/*
 * Holds fixed character positions (POS_) and lengths (LG_) of fields in fixed-width record lines,
 * as public static ints grouped by record letter, with an SSR and, for some letters, an MCO
 * variant. Callers read them by class name, so OFmtRSF_A_SSR.POS_SEXE and OFmtRSF_A_MCO.POS_SEXE
 * are separate fields, while LG_DATE and other lengths are declared once on a base and shared by
 * its variants.
 */
namespace commun.facture
{
	using commun;

	/// <summary>
	/// Description résumée de OFmtRSF_A_SSR.
	/// </summary>
	public class OFmtRSF_A_SSR:OFmtRSF_A
	{
		/// <summary>
		/// Each position in this class is two more than its MCO counterpart (21/19, 53/51, 19/17),
		/// the same gap as between the two LG_NUM_ENTREE values, 9 and 7.
		/// </summary>
		static public int LG_NUM_ENTREE = 9;
		static public int POS_NUMADMINSEJ = 10;

		public OFmtRSF_A_SSR()
		{
		}

		static public int POS_NUM_SECU = 21;
		static public int POS_DAT_NAIS = 53;
		static public int POS_SEXE = 19;
	} // fin classe

	public class OFmtRSF_A_MCO : OFmtRSF_A
	{
		static public int LG_NUM_ENTREE = 7;

		public OFmtRSF_A_MCO()
		{
		}

		static public int POS_NUM_SECU = 19;
		static public int POS_DAT_NAIS = 51;
		static public int POS_SEXE = 17;
	} // fin classe

	public class OFmtRSF_B
	{
		static public int LG_DATE=8;

		public OFmtRSF_B()
		{
		}

	}
	public class OFmtRSF_B_SSR :OFmtRSF_B
	{
		static public int POS_DAT_ENT=40;
		/// <summary>
		/// Derived from the entry date: 40 + 8 gives 48. Static initializers run in text order, so
		/// POS_DAT_ENT must stay declared above this line, or the sum would read it as 0 and give
		/// 8.
		/// </summary>
		static public int POS_DAT_FIN=POS_DAT_ENT+LG_DATE;

		public OFmtRSF_B_SSR()
		{
		}
	}

	public class OFmtRSF_I
	{
		static public int LG_DATE=8;
		public OFmtRSF_I()
		{
		}
	}

	public class OFmtRSF_I_SSR :OFmtRSF_I
	{
		static public int POS_DAT_ENT=35;
		/// <summary>
		/// 35 + 8 gives 43, under the same ordering rule as OFmtRSF_B_SSR.
		/// </summary>
		static public int POS_DAT_FIN=POS_DAT_ENT+LG_DATE;
		public OFmtRSF_I_SSR()
		{
		}
	}

	public class OFmtRSF_P
	{
		static public int LG_DATE=8;
		public OFmtRSF_P()
		{
		}
	}

	public class OFmtRSF_P_SSR :OFmtRSF_P
	{
		static public int POS_DAT_ACT=35;
		public OFmtRSF_P_SSR()
		{
		}
	}

	public class OFmtRSF_H
	{
		static public int LG_DATE=8;
		public OFmtRSF_H()
		{
		}
	}

	public class OFmtRSF_H_SSR :OFmtRSF_H
	{
		static public int POS_DAT_ACT=35;
		public OFmtRSF_H_SSR()
		{
		}
	}

	public class OFmtRSF_C
	{
		static public int LG_DATE=8;
		static public int LG_MT_RMBT_AMC = 6; 
		public OFmtRSF_C()
		{
		}
	}

	public class OFmtRSF_C_SSR :OFmtRSF_C
	{
		static public int POS_DAT_ACT=41;
		public OFmtRSF_C_SSR()
		{
		}
	}
	public class OFmtRSF_C_MCO :OFmtRSF_C
	{
		static public int POS_DAT_ACT=39;
		static public int POS_MT_RMBT_AMC = 93;
		public OFmtRSF_C_MCO()
		{
		}
	}

	public class OFmtRSF_M
	{
		static public int LG_DATE=8;
		static public int LG_DENT = 2;
		public OFmtRSF_M()
		{
		}
	}

	public class OFmtRSF_M_SSR :OFmtRSF_M
	{
		static public int POS_DAT_ACT=40;
		public OFmtRSF_M_SSR()
		{
		}
	}
	public class OFmtRSF_M_MCO :OFmtRSF_M
	{
		static public int POS_DAT_ACT=38;
		static public int POS_DENT_1=68;
		public OFmtRSF_M_MCO()
		{
		}
	}
}
