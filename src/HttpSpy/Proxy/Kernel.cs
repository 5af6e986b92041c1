using System.Runtime.InteropServices;

namespace HttpSpy.Proxy
{
/// <summary>
/// Summary description for Kernel.
/// </summary>
public class Kernel
{
	public Kernel()
	{
	}

	// http://support.microsoft.com/default.aspx?scid=kb;EN-US;q177661
	[DllImport("Kernel32.dll", CharSet=CharSet.Auto)]
	public static extern int GetLastError();

}

}
