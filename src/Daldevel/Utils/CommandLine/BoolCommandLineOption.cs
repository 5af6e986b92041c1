/*
 * A switch-only option: processing a matching switch ignores its parameter, sets Found and returns
 * true; callers read or reset Found.
 */
namespace Daldevel.Utils.CommandLine
{
	public class BoolCommandLineOption : BaseCommandLineOption
	{
		private bool fFound = false;

		public BoolCommandLineOption(string aSwitch)
			: base(aSwitch)
		{
		
		}

		public BoolCommandLineOption(string[] aSwitchs)
			: base(aSwitchs)
		{
		
		}

		public override bool Process(string aParam)
		{
			fFound = true;
			return true;
		}
		
		#region Properties

		public bool Found
		{
			get { return fFound; }
			set { fFound = value; }
		}

		#endregion
	}
}
