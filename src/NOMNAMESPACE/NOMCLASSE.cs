/*
 * Declares an empty public class that has only a parameterless constructor.
 */
namespace NOMNAMESPACE
{
    public class NOMCLASSE
    {
        public NOMCLASSE()
        {
        }

    }
}
