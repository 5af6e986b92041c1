/*
 * Abstract base for a command-line option that is recognised by one or more switch strings. A
 * caller uses IsSwitch to test a token against every switch, then calls Process, which each
 * subclass implements, to handle the parameter.
 */
using System;

namespace Daldevel.Utils.CommandLine
{
    public abstract class BaseCommandLineOption
    {
        #region Variables

        private bool fCaseSensitive;
        

        #endregion
        

        #region Contructors

        protected BaseCommandLineOption(string aSwitch)
        {
            // The single switch is wrapped in a one-element array, so Switch returns it.
            fSwitchs = new string[] { aSwitch };
        }


        protected BaseCommandLineOption(string[] aSwitchs)
        {
            // The array is kept as given. A null array makes IsSwitch throw when it enumerates.
            fSwitchs = aSwitchs;
        }

        #endregion

        #region Methods

        public abstract bool Process(string aParam);

        public virtual bool IsSwitch(string aSwitch)
        {
            foreach (string lSwitch in fSwitchs)
            {
                // CaseSensitive starts false, so "/Help" matches "/help" under an
                // invariant-culture, case-insensitive comparison unless a caller turns it on.
                if (CaseSensitive)
                {
                    if (lSwitch == aSwitch)
                        return true;
                }
                else if (lSwitch.Equals(aSwitch, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }

            return false;
        }
	    #endregion


        #region Variables

        /// <summary>
        /// Field initializers run before either constructor body, whatever their position in the
        /// file, and both constructors then overwrite this value.
        /// </summary>
        private string[] fSwitchs = new string[]{ "" };

        #endregion
        

        #region Properties

        public bool CaseSensitive
        {
            get { return fCaseSensitive; }
            set { fCaseSensitive = value; }
        }

        public string[] Switchs
        {
            get { return fSwitchs; }
        }

        public string Switch
        {
            get 
            {
                if (fSwitchs == null || fSwitchs.Length == 0)
                    return null;

                return fSwitchs[0];
            }
        }
	    #endregion


    }
}
