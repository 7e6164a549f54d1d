/*
 * Holds one converter type: its name, a two-byte code, its parameter list and one Y-axis settings
 * slot per trace (MAX_TRACES slots). The constructor fixes the first three; the Y-axis array
 * starts empty and can be replaced later.
 */
namespace DataLogger
{
   public class ConverterType
    {
       private string converterName = string.Empty;
       private byte[] cgNoDigits3And4 = new byte[2];
       private ParameterList paramList = new ParameterList();
       private YAxisSettings[] yAxesSettings = new YAxisSettings[DataLoggerControl.MAX_TRACES];

        /// <summary>
        /// The constructor keeps the caller's array and list themselves rather than copies, so
        /// later changes the caller makes to them show up here.
        /// </summary>
        public ConverterType(string converterName, byte[] cgNoDigits3And4, ParameterList paramList)
        {
            this.converterName = converterName;
            this.cgNoDigits3And4 = cgNoDigits3And4;
            this.paramList = paramList;
        }

       public string ConverterName
       {
           get { return converterName; }
       }
       public byte[] CgNoDigits3And4
       {
           get { return cgNoDigits3And4; }
       }
       public ParameterList ParamList
       {
           get { return paramList; }
       }

       public YAxisSettings[] YAxesSettings
       {
           get { return yAxesSettings; }
           set { yAxesSettings = value; }
       }
    }
}
