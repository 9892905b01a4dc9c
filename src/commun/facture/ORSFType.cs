/*
 * Sets a record's format letter and lengths from its type letter, ignoring case; any letter
 * without its own case becomes "X" with length 0.
 */
using System;


namespace commun.facture
{
	/// <summary>
	/// Summary description for ORSFType.
	/// </summary>
	public class ORSFType : ORSF
	{
		public ORSFType()
		{
		}

		public void Typage(string sType)
		{
			switch (sType.ToUpper())
			{
				case "A" :
					this.sFmt = "A";
					this.iLong = 140;
					// Type A is the only type whose alternate length differs from its length: 140
					// + 2 = 142.
					this.iLongSus = iLong + 2;
					break;
				case "B" :
					this.sFmt = "B";
					this.iLong = 130;
					this.iLongSus = iLong;
					break;
				case "C" :
					this.sFmt = "C";
					this.iLong = 110;
					this.iLongSus = iLong;
					break;
				case "I" :
					this.sFmt = "I";
					this.iLong = 64;
					this.iLongSus = iLong;
					break;
				case "M" :
					this.sFmt = "M";
					this.iLong = 100;
					this.iLongSus = iLong;
					break;
				case "P" :
					this.sFmt = "P";
					this.iLong = 99;
					this.iLongSus = iLong;
					break;
				case "H" :
					this.sFmt = "H";
					this.iLong = 80;
					this.iLongSus = iLong;
					break;
				default:
					this.sFmt = "X";
					this.iLong = 0;
					this.iLongSus = iLong;
					break;
			}
		}

	}
}
