/*
 * Holds the current user's proxy settings in memory and converts them between the binary
 * connection-settings value in the registry, a protocol-to-proxy table and a bypass list.
 * LoadFromRegistry and SaveToRegistry read and write the same sequence of fixed-width fields and
 * length-prefixed ASCII strings. The Load...FromString and Build...String methods turn the proxy
 * and bypass strings into the table and list and back. Fields the code does not interpret are kept
 * as read, so a save writes them back unchanged.
 */
namespace HttpSpy.Proxy
{
using Microsoft.Win32;
using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Globalization;


/// <summary>
/// Summary description for InternetExplorerProxy.
/// </summary>
public class InternetExplorerProxy
{
 /// <summary>
 /// These are bit flags within m_Flags; each Use...Proxy property tests, sets or clears its own bit
 /// and leaves the other loaded bits alone.
 /// </summary>
 public const UInt32 USE_PLAIN_PROXY = 0x00000002;
 public const UInt32 USE_SCRIPT_PROXY = 0x00000004;
 public const UInt32	USE_DETECT_PROXY = 0x00000008;

 protected UInt32	m_Version;
 protected UInt32	m_Unknown1;
 protected UInt32	m_Flags;
 protected Hashtable	m_PlainProxy;
 protected StringCollection  m_PlainBypass;
 protected bool		m_BypassLocalAddresses;
 protected string	m_ScriptProxy;
 protected UInt32	m_Unknown2;
 protected string	m_DetectProxy;
 protected byte[]	m_Unknown3;
 protected bool		m_UseProxy11;


 public InternetExplorerProxy()
 {
  // These defaults make a fresh object savable: version 60 passes the check in LoadFromRegistry,
  // and 24 zero bytes fill the fixed tail it reads back. Proxy keys compare without case, so
  // "HTTP" and "http" name one entry.
  m_Version = 60;
  m_PlainProxy = new Hashtable(new CaseInsensitiveHashCodeProvider(CultureInfo.InvariantCulture), new CaseInsensitiveComparer(CultureInfo.InvariantCulture));
  m_PlainBypass = new StringCollection();
  m_Unknown3 = new byte[24];
  m_UseProxy11 = true;
 }


 /// <summary>
 /// Only the highest enabled mode is compared: if both objects use detection, only the detect
 /// strings matter, otherwise script, then plain. Strings compare without case, and bypass entries
 /// must match position by position, so the same hosts in another order count as different.
 /// </summary>
 public bool SettingsEqual(InternetExplorerProxy that)
 {
  if (that == null) return false;
  if (ProxyUse11 != that.ProxyUse11) return false;

  if (UseDetectProxy != that.UseDetectProxy) return false;
  if (UseDetectProxy) return (string.Compare(DetectProxy, that.DetectProxy, true, CultureInfo.InvariantCulture) == 0);

  if (UseScriptProxy != that.UseScriptProxy) return false;
  if (UseScriptProxy) return (string.Compare(ScriptProxy, that.ScriptProxy, true, CultureInfo.InvariantCulture) == 0);

  if (UsePlainProxy != that.UsePlainProxy) return false;
  if (UsePlainProxy)
  {
   // The proxies and the bypass list are compared by content, not by reference.
   if (PlainProxy.Count != that.PlainProxy.Count || PlainBypass.Count != that.PlainBypass.Count || BypassLocalAddresses != that.BypassLocalAddresses) return false;
   // A key missing from the other table yields null, which compares unequal to any non-null value.
   foreach (DictionaryEntry entry in PlainProxy)
    if (string.Compare(entry.Value as string, that.PlainProxy[entry.Key] as string, true, CultureInfo.InvariantCulture) != 0) return false;
   for (int i = 0; i < PlainBypass.Count; i++)
    if (string.Compare(PlainBypass[i], that.PlainBypass[i], true, CultureInfo.InvariantCulture) != 0) return false;
  }
 
  return true;
 }

 /// <summary>
 /// The table and the bypass list are copied into new containers, so adding or removing entries on
 /// the clone leaves this object unchanged.
 /// </summary>
 public InternetExplorerProxy Clone()
 {
  InternetExplorerProxy clone = new InternetExplorerProxy();
  clone.m_Version = m_Version;
  clone.m_Unknown1 = m_Unknown1;
  clone.m_Flags = m_Flags;
  clone.m_PlainProxy = (Hashtable)m_PlainProxy.Clone();
  string[] bypass = new string[m_PlainBypass.Count];
  m_PlainBypass.CopyTo(bypass, 0);
  clone.m_PlainBypass.Clear();
  clone.m_PlainBypass.AddRange(bypass);
  clone.m_ScriptProxy = m_ScriptProxy;
  clone.m_Unknown2 = m_Unknown2;
  clone.m_DetectProxy = m_DetectProxy;
  clone.m_Unknown3 = (byte[])m_Unknown3.Clone();
  clone.m_UseProxy11 = m_UseProxy11;
  return clone;
 }


 public Hashtable PlainProxy
 {
  get { return m_PlainProxy; }
 }

 public Uri HttpProxyUri
 {
  get
  {
   object uri = m_PlainProxy["http"];
   if (uri == null)
    return null;
   else
    return new Uri("http://" + uri.ToString());
  }
 }

 public StringCollection PlainBypass
 {
  get { return m_PlainBypass; }
  set { m_PlainBypass = value; }
 }

 public string[] PlainBypassRegEx
 {
  get
  {
   string[] array = new string[m_PlainBypass.Count];
   m_PlainBypass.CopyTo(array, 0);
   for (int i = 0; i < array.Length; i++)
    array[i] = BypassStringToRegEx(array[i]);
   return array;
  }
 }

 /// <summary>
 /// Escapes backslash, dot and question mark, turns each * into .*, and anchors only the end, so
 /// "*.local" becomes ".*\.local$".
 /// </summary>
 protected static string BypassStringToRegEx(string bypassString)
 {
  StringBuilder regEx = new StringBuilder();
  CharEnumerator cenum = bypassString.GetEnumerator();

  while (cenum.MoveNext())
  {
   char ch = cenum.Current;
   if (ch == '\\' || ch == '.' || ch == '?')
   {
    regEx.Append('\\');
   }
   else if (ch == '*')
   {
    regEx.Append('.');
   }
   regEx.Append(ch);
  }
  regEx.Append('$');

  return regEx.ToString();
 }

 public bool BypassLocalAddresses
 {
  get { return m_BypassLocalAddresses; }
  set { m_BypassLocalAddresses = value; }
 }
 public string ScriptProxy
 {
  get { return m_ScriptProxy; }
  set { m_ScriptProxy = value; }
 }
 public string DetectProxy
 {
  get { return m_DetectProxy; }
  set { m_DetectProxy = value; }
 }

 public bool UsePlainProxy
 {
  get { return ((m_Flags & USE_PLAIN_PROXY) != 0); }
  set 
  { 
   if (value)
    m_Flags |= USE_PLAIN_PROXY;
   else
    m_Flags &= ~USE_PLAIN_PROXY;
  }
 }

 public bool UseScriptProxy
 {
  get { return ((m_Flags & USE_SCRIPT_PROXY) != 0); }
  set
  {
   if (value)
    m_Flags |= USE_SCRIPT_PROXY;
   else
    m_Flags &= ~USE_SCRIPT_PROXY;
  }
 }
 public bool UseDetectProxy
 {
  get { return ((m_Flags & USE_DETECT_PROXY) != 0); }
  set
  {
   if (value)
    m_Flags |= USE_DETECT_PROXY;
   else
    m_Flags &= ~USE_DETECT_PROXY;
  }
 }

 // Disable use of HTTP 1.1 proxy semantics
 public bool ProxyUse11
 {
  get { return m_UseProxy11; }
  set { m_UseProxy11 = value; }
 }



 //
 // Registry
 //

 public bool LoadFromRegistry()
 {
  RegistryKey rkey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Connections", false);
  if (rkey == null) return false;
  byte[] bytes = (byte[])rkey.GetValue("DefaultConnectionSettings");
  if (bytes == null) { rkey.Close(); return false; }
  BinaryReader reader = new BinaryReader(new MemoryStream(bytes, false), Encoding.ASCII);

  // Fields are read in the same order and widths that SaveToRegistry writes them; each string is a
  // 32-bit length followed by that many ASCII bytes.
  m_Version = reader.ReadUInt32();
  // IE versions < 6 are completely different, don't even try
  if (m_Version < 60) { rkey.Close(); return false; }
  m_Unknown1 = reader.ReadUInt32();
  m_Flags = reader.ReadUInt32();
  LoadProtocolProxiesFromString(new string(reader.ReadChars(reader.ReadInt32())), m_PlainProxy);
  LoadPlainBypassFromString(new string(reader.ReadChars(reader.ReadInt32())), m_PlainBypass, ref m_BypassLocalAddresses);
  m_ScriptProxy = new string(reader.ReadChars(reader.ReadInt32()));
  m_Unknown2 = reader.ReadUInt32();
  m_DetectProxy = new string(reader.ReadChars(reader.ReadInt32()));
  m_Unknown3 = reader.ReadBytes(24);
  rkey.Close();

  rkey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings", false);
  // Only a DWORD value, which GetValue returns as int, changes m_UseProxy11; a value of any other
  // type keeps the current setting.
  object useProxy11 = rkey.GetValue("ProxyHttp1.1", 0);
  if (useProxy11 is int) m_UseProxy11 = ((int)useProxy11 != 0);
  rkey.Close();

  return true;
 }


 public bool SaveToRegistry()
 {
  System.IO.MemoryStream buffer = new System.IO.MemoryStream(100);
  BinaryWriter writer = new BinaryWriter(buffer, Encoding.ASCII);

  // BinaryWriter writes each UInt32 and int as four little-endian bytes and each char array as one
  // ASCII byte per char, which matches what LoadFromRegistry reads.
  writer.Write(m_Version); 
  writer.Write(m_Unknown1);
  writer.Write(m_Flags);
  string temp = BuildProtocolProxiesString(m_PlainProxy);
  writer.Write(temp.Length);
  writer.Write(temp.ToCharArray());
  temp = BuildPlainBypassString(m_PlainBypass, m_BypassLocalAddresses);
  writer.Write(temp.Length);
  writer.Write(temp.ToCharArray());
  temp = ScriptProxy;
  writer.Write(temp.Length); 
  writer.Write(temp.ToCharArray());
  writer.Write(m_Unknown2);
  temp = DetectProxy;
  writer.Write(temp.Length); 
  writer.Write(temp.ToCharArray());
  writer.Write(m_Unknown3);

  // The whole value is built before the key is opened, so if the key cannot be opened the stored
  // settings are left untouched.
  RegistryKey rkey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Connections", true);
  if (rkey == null) return false;
  rkey.SetValue("DefaultConnectionSettings", buffer.ToArray());
  rkey.Close();

  rkey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings", true);
  if (rkey == null) return false;
  rkey.SetValue("ProxyHttp1.1", m_UseProxy11 ? 1 : 0);
  rkey.Close();

  // notify our process and all others that proxy config has changed
  WinInet.InternetSetOption(0, WinInet.INTERNET_OPTION_SETTINGS_CHANGED, 0, 0);

  return true;
 }

 /// <summary>
 /// Joins the entries as key=value separated by ';', for example "http=a:80;https=b:443", in
 /// Hashtable enumeration order, which need not follow insertion order.
 /// </summary>
 public string BuildProtocolProxiesString(Hashtable table)
 {
  StringBuilder sb = new StringBuilder();
  IDictionaryEnumerator enumerator = table.GetEnumerator();
  while (enumerator.MoveNext())
  {
   if (sb.Length > 0)
    sb.Append(';');
   sb.Append(enumerator.Key);
   sb.Append('=');
   sb.Append(enumerator.Value);
  }
  return sb.ToString();
 }

 /// <summary>
 /// Splitting on both ';' and '=' gives alternating key and value tokens: "http=a:80;https=b:443"
 /// stores http→a:80 and https→b:443, with keys lowercased. A leftover key is a value with no
 /// protocol, and if the member table is still empty it is stored for both http and https. The
 /// table is cleared first, so empty input leaves it empty and returns false.
 /// </summary>
 public bool LoadProtocolProxiesFromString(string proxyListString, Hashtable table)
 {
  table.Clear();

  if (proxyListString == null || proxyListString.Length == 0) return false;
  string key = null;

  foreach(string token in proxyListString.Split(new char[]{';','='}))
  {
   if (key == null)
   {
    key = token.Trim().ToLower(CultureInfo.InvariantCulture);
   }
   else
   {
    table[key] = token.Trim();
    key = null;
   }
  }

  // if one proxy is given w/o protocol, then it's used for both http and https
  if (key != null && m_PlainProxy.Count == 0)
  {
   table["http"] = key.Trim();
   table["https"] = key.Trim();
  }

  return true;
 }
 public bool LoadProtocolProxiesFromString(string proxyListString)
 {
  return LoadProtocolProxiesFromString(proxyListString, m_PlainProxy);
 }


 /// <summary>
 /// "&lt;local&gt;" is added after the listed hosts, so a round trip through
 /// LoadPlainBypassFromString moves it to the end.
 /// </summary>
 protected string BuildPlainBypassString(StringCollection collection, bool bypassLocalAddresses)
 {
  StringBuilder bypass = new StringBuilder();
  StringEnumerator enumerator = collection.GetEnumerator();
  while (enumerator.MoveNext())
  {
   if (bypass.Length > 0)
    bypass.Append(';');
   bypass.Append(enumerator.Current);
  }
  if (bypassLocalAddresses)
  {
   if (bypass.Length > 0)
    bypass.Append(';');
   bypass.Append("<local>");
  }
  return bypass.ToString();
 }

 /// <summary>
 /// "&lt;local&gt;" in any case sets the flag instead of becoming an entry; every other token is
 /// trimmed and added, so "a;;b" gives three entries.
 /// </summary>
 public bool LoadPlainBypassFromString(string bypassListString, StringCollection collection, ref bool bypassLocalAddresses)
 {
  collection.Clear();
  bypassLocalAddresses = false;
  if (bypassListString == null || bypassListString.Length == 0) return false;

  foreach(string token in bypassListString.Split(';'))
  {
   string bypass = token.Trim();
   if (string.Compare(bypass, "<local>", true, CultureInfo.InvariantCulture) == 0)
   {
    bypassLocalAddresses = true;
   }
   else
   {
    collection.Add(bypass);
   }
  }

  return true;
 }
 public bool LoadPlainBypassFromString(string bypassListString)
 {
  return LoadPlainBypassFromString(bypassListString, m_PlainBypass, ref m_BypassLocalAddresses);
 }

}
}
