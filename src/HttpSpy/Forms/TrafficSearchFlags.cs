using System;

namespace HttpSpy.Forms
{
	/// <summary>
	/// The parts of an http message that a filter searches.
	/// </summary>
	[Flags]
	public enum TrafficSearchFlags
	{
		NONE = 0,
		URL = 1,
		HEADER = 2,
		BODY = 4,
		EVERYTHING = URL | HEADER | BODY
	}

	/// <summary>
	/// How the proxy reaches the internet: directly, through Internet Explorer's settings,
	/// through a proxy script, or through a given proxy.
	/// </summary>
	public enum PROXY_SETTINGS
	{
		NO_PROXY,
		COPY_INTERNET_EXPLORER,
		SCRIPT_PROXY,
		PLAIN_PROXY
	}

	/// <summary>
	/// Hands a search result to the window thread.
	/// </summary>
	public delegate void SearchResultDelegate(HttpSpy.Utils.Search.SearchResult result);
}
