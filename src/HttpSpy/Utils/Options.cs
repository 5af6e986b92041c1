using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace HttpSpy.Utils
{
	/// <summary>
	/// The program's settings, kept in the registry under HKEY_CURRENT_USER\Software\HttpSpy.
	/// The key is open from construction to Dispose. A missing or unreadable value leaves what
	/// the caller had.
	/// </summary>
	public class Options : IDisposable
	{
		public const string KEY_NAME = @"Software\HttpSpy";

		protected RegistryKey m_Key;

		public Options()
		{
			m_Key = Registry.CurrentUser.CreateSubKey(KEY_NAME);
		}

		public void Dispose()
		{
			if (m_Key != null)
			{
				m_Key.Close();
				m_Key = null;
			}
		}

		public void Load(string key, ref int value)
		{
			object stored = m_Key.GetValue(key);
			if (stored is int)
				value = (int)stored;
		}

		public void Load(string key, ref bool value)
		{
			object stored = m_Key.GetValue(key);
			if (stored is int)
				value = (int)stored != 0;
		}

		public bool Load(string key, bool defaultValue)
		{
			Load(key, ref defaultValue);
			return defaultValue;
		}

		public void Load(string key, ref string[] value)
		{
			string[] stored = m_Key.GetValue(key) as string[];
			if (stored != null)
				value = stored;
		}

		/// <summary>
		/// A formatter that also writes the filters' regular expressions, which some runtimes
		/// cannot serialize, as their pattern and options.
		/// </summary>
		protected static BinaryFormatter CreateFormatter()
		{
			SurrogateSelector selector = new SurrogateSelector();
			selector.AddSurrogate(typeof(Regex), new StreamingContext(StreamingContextStates.All), new RegexSurrogate());
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.SurrogateSelector = selector;
			return formatter;
		}

		protected class RegexSurrogate : ISerializationSurrogate
		{
			public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
			{
				info.AddValue("pattern", obj.ToString());
				info.AddValue("options", (int)((Regex)obj).Options);
			}

			public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
			{
				return new Regex(info.GetString("pattern"), (RegexOptions)info.GetInt32("options"));
			}
		}

		public void Save(string key, int value)
		{
			m_Key.SetValue(key, value, RegistryValueKind.DWord);
		}

		public void Save(string key, bool value)
		{
			Save(key, value ? 1 : 0);
		}

		public void Save(string key, string[] value)
		{
			m_Key.SetValue(key, value, RegistryValueKind.MultiString);
		}

		/// <summary>
		/// The serialized object stored under the key, or null.
		/// </summary>
		public object LoadObject(string key)
		{
			byte[] stored = m_Key.GetValue(key) as byte[];
			if (stored == null)
				return null;
			try
			{
				return CreateFormatter().Deserialize(new MemoryStream(stored));
			}
			catch (Exception)
			{
				return null;
			}
		}

		public void SaveObject(string key, object value)
		{
			MemoryStream stream = new MemoryStream();
			CreateFormatter().Serialize(stream, value);
			m_Key.SetValue(key, stream.ToArray(), RegistryValueKind.Binary);
		}
	}
}
