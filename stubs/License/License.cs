// Stand-in for the vendor's licence library (Daldevel.Private.Licenses). It decodes no key:
// every serial is refused, so only the "Trial" mode of Core.CheckRegistration can pass.
namespace Daldevel.Private.Licenses
{
    public class License
    {
        private License()
        {
        }

        /// <summary>
        /// Always null: no key is accepted.
        /// </summary>
        public static License ExtractKey(string aKey)
        {
            return null;
        }

        public bool Match(string aName, string aProduct, string aVersion)
        {
            return false;
        }
    }
}
