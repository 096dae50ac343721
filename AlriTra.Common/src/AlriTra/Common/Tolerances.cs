/*
 * Holds four integer tolerances for tool and foam presence and absence, each defaulting to 25.
 */
namespace AlriTra.Common
{
    public class Tolerances
    {
        public int toolPresent = 25;
        public int toolAbsent = 25;
        public int foamPresent = 25;
        public int foamAbsent = 25;
    }
}
