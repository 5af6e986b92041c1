/*
 * Declares platform-invoke signatures for WinInet functions that announce changed proxy settings,
 * detect and run automatic proxy configuration, look up proxies, and query or delete URL cache
 * entries. Pointer parameters typed as int can carry only a raw address such as 0.
 */
using System.Text;
using System.Runtime.InteropServices;


namespace HttpSpy.Proxy
{
/// <summary>
/// Summary description for WinInet
/// </summary>
public class WinInet
{
 // http://msdn.microsoft.com/library/default.asp?url=/library/en-us/wininet/wininet/internetsetoption.asp
 public const int INTERNET_OPTION_SETTINGS_CHANGED = 39;

 // http://msdn.microsoft.com/library/default.asp?url=/library/en-us/wininet/wininet/detectautoproxyurl.asp
 // http://msdn.microsoft.com/library/default.asp?url=/library/en-us/wininet/wininet/detect_autoproxy_url_detection_flags.asp
 public const int PROXY_AUTO_DETECT_TYPE_DNS_A = 0x00000002;
 /// <summary>
 /// The detection flags are distinct bits and can be OR-ed together for the dwDetectFlags argument
 /// of DetectAutoProxyUrl.
 /// </summary>
 public const int PROXY_AUTO_DETECT_TYPE_DHCP = 0x00000001;

 /// <summary>
 /// SaveToRegistry calls this with a zero handle, buffer and length, passing only the option.
 /// </summary>
 [DllImport("wininet.dll", CharSet=CharSet.Auto)]
 [return: MarshalAs(UnmanagedType.Bool)]
 public static extern bool InternetSetOption(
  int hInternet, 
  [MarshalAs(UnmanagedType.U4)] 
  int dwOption, 
  int lpBuffer, 
  int dwBufferLength);


 // http://msdn.microsoft.com/library/default.asp?url=/library/en-us/wininet/wininet/internetgetautoproxyurl.asp
 // http://msdn.microsoft.com/library/default.asp?url=/library/en-us/wininet/wininet/internetinitializeautoproxydll.asp
 // http://msdn.microsoft.com/library/default.asp?url=/library/en-us/wininet/wininet/detectautoproxyurl.asp
 // http://msdn.microsoft.com/library/default.asp?url=/library/en-us/wininet/wininet/detect_autoproxy_url_detection_flags.asp
 [DllImport("wininet.dll", CharSet=CharSet.Auto)]
 [return: MarshalAs(UnmanagedType.Bool)]
 public static extern bool InternetInitializeAutoProxyDll(
  [MarshalAs(UnmanagedType.U4)] 
  int dwReserved);

 /// <summary>
 /// pszMime is typed as int, so only a raw pointer value such as 0 can be passed.
 /// </summary>
 [DllImport("wininet.dll", CharSet=CharSet.Auto)]
 [return: MarshalAs(UnmanagedType.Bool)]
 public static extern bool InternetDeInitializeAutoProxyDll(
  int pszMime, 
  [MarshalAs(UnmanagedType.U4)] 
  int dwReserved);

 // The function exists in an ANSI form only.
 [DllImport("wininet.dll", CharSet=CharSet.Ansi)]
 [return: MarshalAs(UnmanagedType.Bool)]
 public static extern bool DetectAutoProxyUrl(
  StringBuilder autoProxyUrl, 
  int dwAutoProxyUrlLength,
  int dwDetectFlags);


 // http://support.microsoft.com/default.aspx?scid=kb;EN-US;q121007

 [DllImport("wininet.dll", CharSet=CharSet.Auto)]
 [return: MarshalAs(UnmanagedType.Bool)]
 public static extern bool InternetGetProxyInfo(
  [MarshalAs(UnmanagedType.LPTStr)]
  string url,
  [MarshalAs(UnmanagedType.U4)] 
  int dwUrlLength,
  [MarshalAs(UnmanagedType.LPTStr)]
  string urlHostName,
  [MarshalAs(UnmanagedType.U4)] 
  int dwUrlHostNameLength,
  out string ppszProxyHostName,
  [MarshalAs(UnmanagedType.U4)] 
  out int pdwProxyHostNameLength);



 /// <summary>
 /// The entry buffer is an int, so callers pass an address or 0, and a size comes back through the
 /// out parameter.
 /// </summary>
 [DllImport("wininet.dll", CharSet=CharSet.Auto)]
 [return: MarshalAs(UnmanagedType.Bool)]
 public static extern bool GetUrlCacheEntryInfo(
  [MarshalAs(UnmanagedType.LPTStr)]
  string url,
  [MarshalAs(UnmanagedType.U4)] 
  int lpCacheEntryInfo,
  [MarshalAs(UnmanagedType.U4)] 
  out int lpdwCacheEntryInfoBufferSize);

 /// <summary>
 /// Under CharSet.Auto the URL is marshalled in the platform's default string width, and the Win32
 /// BOOL result is converted to bool.
 /// </summary>
 [DllImport("wininet.dll", CharSet=CharSet.Auto)]
 [return: MarshalAs(UnmanagedType.Bool)]
 public static extern bool DeleteUrlCacheEntry(
  [MarshalAs(UnmanagedType.LPTStr)]
  string url);
}

}
