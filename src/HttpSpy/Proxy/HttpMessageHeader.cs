/*
 * Holds an HTTP message's header as raw "Key: value" lines in arrival order. Read fills the lines
 * from an HttpStreamReader up to the blank line, and Write or ToString sends them back out with
 * that blank line appended. The lookup, removal and rename methods each scan every line, split it
 * at its first colon and compare keys case-insensitively, so repeated keys stay as separate lines.
 * Edits made between Read and Write change what is relayed.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace HttpSpy.Proxy
{
  public class HttpMessageHeader : IEnumerable
  {
    protected StringCollection m_HeaderLines;

    public HttpMessageHeader()
    {
      m_HeaderLines = new StringCollection();
    }

    public int Count
    {
      get
      {
        return m_HeaderLines.Count;
      }
    }

    public void Read(HttpStreamReader reader)
    {
      m_HeaderLines.Clear();
      // Reading stops at end of stream or at the empty line that ends the header, and any lines
      // held before are dropped first.
      for (string line = reader.ReadLine(); line != null && line.Length > 0; line = reader.ReadLine())
      {
        // check if the line starts with a tab or space;
        // if yes, it's a folding header and is appended
        // to the last header
        if ((line[0] == ' ' || line[0] == '\t'))
        {
          // A continuation line needs an earlier header line to join.
          if (m_HeaderLines.Count == 0)
            throw new FormatException("invalid header format");

          // The continuation keeps its leading whitespace, so "X: a" followed by " b" becomes "X:
          // a b".
          m_HeaderLines[m_HeaderLines.Count - 1] = m_HeaderLines[m_HeaderLines.Count - 1] + line;
          continue;
        }

        // check if this is a valid key-value pair
        if (line.IndexOf(':') < 1)
          throw new FormatException("invalid header format");

        // fine, so just add the line
        m_HeaderLines.Add(line);
      }
    }

    public void Write(HttpStreamWriter writer)
    {
      StringEnumerator enumerator = m_HeaderLines.GetEnumerator();
      while (enumerator.MoveNext())
        writer.WriteLine(enumerator.Current);

      // The empty line marks the end of the header for the receiver.
      writer.WriteLine();
    }

    public void Clear()
    {
      m_HeaderLines.Clear();
    }

    public void AddPair(string key, string value)
    {
      m_HeaderLines.Add(key + ": " + value);
    }

    public void AddLine(string line)
    {
      // The line is stored as given, without the colon check that Read applies, while the lookups
      // below split each line at its first colon.
      m_HeaderLines.Add(line);
    }

    public string[] GetAllValues(string targetKey)
    {
      targetKey = targetKey.ToLower();
      StringCollection results = new StringCollection();

      StringEnumerator enumerator = m_HeaderLines.GetEnumerator();
      while (enumerator.MoveNext())
      {
        int pos = enumerator.Current.IndexOf(':');
        string key = enumerator.Current.Substring(0, pos);
        if (key.ToLower() == targetKey)
          results.Add(enumerator.Current.Substring(pos + 1).Trim());
      }
      
      // Returns null, not an empty array, when no line has the key.
      if (results.Count == 0)
        return null;

      string[] result = new string[ results.Count ];
      results.CopyTo(result, 0);
      return result;
    }

    public bool HasKeyWithValue(string targetKey, string testVal)
    {
      targetKey = targetKey.ToLower();
      testVal = testVal.ToLower();

      StringEnumerator enumerator = m_HeaderLines.GetEnumerator();
      while (enumerator.MoveNext())
      {
        int pos = enumerator.Current.IndexOf(':');
        string key = enumerator.Current.Substring(0, pos);
        // The whole trimmed value must match, so "keep-alive, close" does not count as "close".
        if (key.ToLower() == targetKey && enumerator.Current.Substring(pos + 1).Trim().ToLower() == testVal)
          return true;
      }

      return false;
    }

    public bool HasKey(string targetKey)
    {
      return GetValue(targetKey) != null;
    }

    public string GetValue(string targetKey)
    {
      targetKey = targetKey.ToLower();

      StringEnumerator enumerator = m_HeaderLines.GetEnumerator();
      while (enumerator.MoveNext())
      {
        int pos = enumerator.Current.IndexOf(':');
        string key = enumerator.Current.Substring(0, pos);
        // Only the first matching line is returned, and later duplicates are ignored.
        if (key.ToLower() == targetKey)
          return enumerator.Current.Substring(pos + 1).Trim();
      }

      return null;
    }

    public int GetValueInt(string targetKey)
    {
      string valueStr = GetValue(targetKey);
      if (valueStr == null)
        return -1;
      
      int val = 0;
      // Only leading decimal digits are read, stopping at the first other character: "120; x"
      // gives 120 and "abc" gives 0.
      for (int i = 0; i < valueStr.Length; i++)
      {
        char ch = valueStr[i];
        if (ch < '0' || ch > '9')
          break;

        val *= 10;
        val += ch - '0';
      }

      return val;
    }

    public StringDictionary GetValueSet(string targetKey, bool lowerCaseKeys)
    {
      StringDictionary dict = null;
      string value = GetValue(targetKey);
      if (value != null)
      {
        dict = new StringDictionary();
        // Only the first matching header is split, and entries without '=' are skipped:
        // "timeout=5, max=100" maps timeout to 5 and max to 100.
        foreach (string entry in value.Split(new char[] { ',' }))
        {
          int pos = entry.IndexOf('=');
          if (pos != -1)
          {
            string key = entry.Substring(0, pos).Trim();
            value = entry.Substring(pos + 1).Trim();
            if ( lowerCaseKeys )
              key = key.ToLower();
            // StringDictionary.Add throws if the same key appears twice in the value.
            dict.Add( key, value);
          }
        }
      }

      return dict;
    }

    public int RemoveKeys(string targetKey)
    {
      int count = 0;
      targetKey = targetKey.ToLower();

      // n advances only when nothing was removed, so the line that moves into slot n is checked as
      // well.
      for (int n = 0; n < m_HeaderLines.Count;)
      {
        int pos = m_HeaderLines[n].IndexOf(':');
        if (pos > 1 && m_HeaderLines[n].Substring(0, pos).ToLower() == targetKey)
        {
          count++;
          m_HeaderLines.RemoveAt(n);
          continue;
        }

        n++;
      }

      return count;
    }

    public int ReplaceKeys(string targetKey, string newKey)
    {
      int count = 0;
      targetKey = targetKey.ToLower();

      for (int n = 0; n < m_HeaderLines.Count; n++)
      {
        int pos = m_HeaderLines[n].IndexOf(':');
        if (pos > 1 && m_HeaderLines[n].Substring(0, pos).ToLower() == targetKey)
        {
          count++;
          // The colon and value are kept, so "Proxy-Connection: keep-alive" becomes "Connection:
          // keep-alive".
          m_HeaderLines[n] = newKey + m_HeaderLines[n].Substring(pos);
        }
      }

      return count;
    }

    public override string ToString()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();

      StringEnumerator enumerator = m_HeaderLines.GetEnumerator();
      while (enumerator.MoveNext())
      {
        sb.Append(enumerator.Current);
        sb.Append("\r\n");
      }

      sb.Append("\r\n");
      return sb.ToString();
    }

    public StringEnumerator GetEnumerator()
    {
      return m_HeaderLines.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      // Non-generic enumeration for IEnumerable callers, while the public overload yields typed
      // strings.
      return ((IEnumerable)m_HeaderLines).GetEnumerator();
    }
  }
}
