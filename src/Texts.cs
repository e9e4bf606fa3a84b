/*
 * Spanish captions for the P-S seconds, amplitude and km-per-second fields and for result,
 * magnitude and radius text.
 */
namespace EqComp
{
    public static class Texts
    {
        public static string T_PS_Seconds = "Segundos P-S:";
        public static string T_Amplitude = "Amplitud:";
        public static string T_KMPerSecond = "Km por segundo P-S:";
        public static string T_Result = "Resultado";
        public static string T_Magnitude = "Magnitud";
        public static string T_RKM = "Radio";
    }
}
