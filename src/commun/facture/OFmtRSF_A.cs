namespace commun.facture
{
	/// <summary>
	/// Positions et longueurs des zones de l'enregistrement RSF de type A.
	/// </summary>
	public class OFmtRSF_A
	{
		public static int POS_NUM_SECU = 19;
		public static int LG_NUM_SECU = 13;
		public static int POS_FINESS = 1;
		public static int LG_FINESS = 9;
		public static int POS_DAT_NAIS = 51;
		public static int LG_DATE = 8;
		public static int POS_SEXE = 17;
		public static int LG_SEXE = 1;

		public OFmtRSF_A()
		{
		}
	}
}
