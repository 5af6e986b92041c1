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
	// The runtime may change the thread's error code between calls, so the code it kept after the
	// last call made with SetLastError is returned.
	public static int GetLastError()
	{
		return Marshal.GetLastWin32Error();
	}

}

}
