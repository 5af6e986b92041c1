// Example of the HttpSpy library: a MainForm holding a TrafficViewer and a ContentViewer with a
// few recorded messages. Edit > Find, View > Filters and highlights, and Tools > Preferences open
// the library's dialogs; Clear is in the viewer's context menu.
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using HttpSpy.Forms;
using HttpSpy.Proxy;
using HttpSpy.Utils;

static class Program
{
	/// <summary>
	/// Reads the header and then the body of raw from an ASCII memory stream, sends the streamed
	/// body copy to Stream.Null, and links message and thread both ways. Being generic lets each
	/// caller get back its own HttpRequest or HttpResponse without a cast.
	/// </summary>
	static T Parse<T>(T message, HttpMessageList thread, string raw) where T : HttpMessage
	{
		HttpStreamReader reader = new HttpStreamReader(new MemoryStream(Encoding.ASCII.GetBytes(raw)));
		// The header comes first because the reader moves through the stream in order, so after it
		// the position is at the start of the body.
		message.ReadHeader(reader);
		message.StreamBody(reader, new HttpStreamWriter(Stream.Null));
		message.Thread = thread;
		thread.AddMessage(message);
		return message;
	}

	/// <summary>
	/// Request and response share one thread and point at each other before the viewer gets them,
	/// request first and then response.
	/// </summary>
	static void AddExchange(TrafficViewer viewer, string request, string response)
	{
		HttpMessageList thread = new HttpMessageList();
		HttpRequest req = Parse(new HttpRequest(), thread, request);
		HttpResponse resp = Parse(new HttpResponse(), thread, response);
		req.Response = resp;
		resp.Request = req;
		viewer.AddRequest(req);
		viewer.AddResponse(resp);
	}

	[STAThread]
	static void Main()
	{
		MainForm form = new MainForm();
		form.Text = "HttpSpy example";
		form.ClientSize = new System.Drawing.Size(640, 480);
		TrafficViewer viewer = new TrafficViewer();
		ContentViewer content = new ContentViewer();
		// The saved viewer options are applied before the form is shown, and the Options object is
		// disposed right after.
		using (Options options = new Options())
			viewer.LoadOptions(options);
		viewer.Dock = DockStyle.Fill;
		content.Dock = DockStyle.Fill;
		// Each new selection in the list is shown in the content pane below it.
		viewer.SelectedValueChanged += delegate { content.Message = viewer.SelectedMessage; };
		SplitContainer split = new SplitContainer();
		split.Dock = DockStyle.Fill;
		split.Orientation = Orientation.Horizontal;
		split.Panel1.Controls.Add(viewer);
		split.Panel2.Controls.Add(content);
		form.Controls.Add(split);

		// Show as hex flips content.ShowAsHex and sets the check mark to the new value in one
		// assignment.
		form.Menu = new MainMenu(new MenuItem[] {
			new MenuItem("&Edit", new MenuItem[] {
				new MenuItem("&Find...", delegate { new FindDialog(viewer, content).Show(form); }, Shortcut.CtrlF) }),
			new MenuItem("&View", new MenuItem[] {
				new MenuItem("&Filters and highlights...", delegate { using (FilterHighlightDialog dialog = new FilterHighlightDialog(viewer)) dialog.ShowDialog(form); }),
				new MenuItem("Show as &hex", delegate(object sender, EventArgs e) { ((MenuItem)sender).Checked = content.ShowAsHex = !content.ShowAsHex; }) }),
			new MenuItem("&Tools", new MenuItem[] {
				new MenuItem("&Preferences...", delegate
				{
					using (PreferencesForm dialog = new PreferencesForm())
					{
						// Bind address, port and the chained proxy fields get fixed starting
						// values here. Only the message count and the body size limit come from
						// the running state.
						dialog.BindAddress = System.Net.IPAddress.Loopback;
						dialog.BindPort = 8080;
						dialog.MaxMessageCount = viewer.MaxMessages;
						dialog.MaxContentLength = HttpMessageBody.MaxBodySize;
						dialog.ChainedProxyScript = "";
						dialog.ChainedProxyPlainAddress = "";
						dialog.ChainedProxyBypass = "";
						if (dialog.ShowDialog(form) == DialogResult.OK)
						{
							// On OK only these two limits are applied and then saved with the
							// viewer's options; the port and proxy type are only printed.
							viewer.MaxMessages = dialog.MaxMessageCount;
							HttpMessageBody.MaxBodySize = dialog.MaxContentLength;
							using (Options options = new Options())
								viewer.SaveOptions(options);
							Console.WriteLine("Preferences: port {0}, proxy {1}, {2} messages, {3} bytes", dialog.BindPort, dialog.ChainedProxyType, dialog.MaxMessageCount, dialog.MaxContentLength);
						}
					}
				}) }) });

		// Content-Length 46 is the exact length of the body, counting its final newline.
		AddExchange(viewer,
			"GET http://shop.example/index.html HTTP/1.1\r\nHost: shop.example\r\n\r\n",
			"HTTP/1.1 200 OK\r\nContent-Type: text/html\r\nContent-Length: 46\r\n\r\n<html><body>Welcome to the shop</body></html>\n");
		// In the chunked response, hex sizes 6 and 8 give the 14 bytes "Added item 42." and the 0
		// chunk ends the body.
		AddExchange(viewer,
			"POST http://shop.example/cart HTTP/1.1\r\nHost: shop.example\r\nContent-Type: application/x-www-form-urlencoded\r\nContent-Length: 19\r\n\r\nitem=42&quantity=3\n",
			"HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nTransfer-Encoding: chunked\r\n\r\n6\r\nAdded \r\n8\r\nitem 42.\r\n0\r\n\r\n");
		AddExchange(viewer,
			"GET http://cdn.example/logo.png HTTP/1.1\r\nHost: cdn.example\r\n\r\n",
			"HTTP/1.1 404 Not Found\r\nContent-Type: text/plain\r\nContent-Length: 9\r\n\r\nNot found");
		// Application.Run blocks until the form closes.
		Application.Run(form);
	}
}
