/*
 * Exposes a lazily created ResourceManager for the assembly's WinampRemote.Properties.Resources
 * resource set, along with a static culture value that callers can get or set.
 */
using System.Reflection;
using System.Resources;
using System.ComponentModel;

namespace WinampRemote.Properties
{
    internal class Resources
    {
        static ResourceManager _resMgr;
        static System.Globalization.CultureInfo _resCulture;
        internal Resources()
        {
        }
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Created on first access and cached in the static field for later calls.
                if (_resMgr == null)
                {
                    _resMgr = new System.Resources.ResourceManager("WinampRemote.Properties.Resources", typeof(Resources).Assembly);
                }
                return _resMgr;
            }
        }
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture
        {
            get
            {
                return _resCulture;
            }
            // The setter only stores the value, and null is accepted.
            set
            {
                _resCulture = value;
            }
        }
    }
}
