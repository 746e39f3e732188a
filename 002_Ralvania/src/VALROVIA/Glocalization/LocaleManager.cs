using System.Globalization;

namespace VALROVIA.Glocalization
{
    public class LocaleManager
    {
        /// <summary>
        /// The language the user interface is shown in: the system's.
        /// </summary>
        public CultureInfo CurrentLocaleUI
        {
            get { return CultureInfo.CurrentUICulture; }
        }
    }
}
