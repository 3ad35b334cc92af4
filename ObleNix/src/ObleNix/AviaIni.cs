/*
 * Exposes the "Prinad" setting. Each read goes back to the INI file. Each write stores the value
 * in the INI file, in SystemSet.Prinad and in a cached field.
 */
namespace ObleNix
{
    public static class AviaIni
    {
        private static string sysPrinad;

        public static string Prinad
        {
            get
            {
                // The file is read again on every get, so the cached field only mirrors the latest
                // read or write.
                sysPrinad = Common.MyIni.ReadIniVal(AtbPrinad);
                return sysPrinad;
            }
            set
            {
                Common.MyIni.WriteIniVal(AtbPrinad, value);
                Sets.SystemSet.Prinad = value;
                sysPrinad = value;
            }
        }

        // назвния переменных в ini
        private static string AtbPrinad = "Prinad";
    }
}
