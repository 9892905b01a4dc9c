using System;

namespace commun
{
	/// <summary>
	/// Summary description for OException.
	/// </summary>
	public class OException:Exception
	{

		/// <summary>
		/// Carries a message only; callers wrap it with a prefix to build a context chain.
		/// </summary>
		public OException(string sMessage) : base (sMessage)
		{
		}

		public OException(string sMessage, Exception OInner) : base (sMessage, OInner)
		{
		}
	}
}
