/*
 * Downloads one URL on a background thread, either into memory or to a file, while a Unity
 * coroutine polls it. Download starts Get on a new thread unless the device is offline, then
 * yields each frame until the state leaves None, passing progress and byte counts to an optional
 * callback. Get reads the response in fixed-size chunks, keeps a CRC32 over every chunk and
 * publishes progress through lock-guarded properties. File downloads go to a ".download" temporary
 * file that replaces the target only after the whole body is read.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using Syvelix.BravaVo;
using ICSharpCode.SharpZipLib.Checksum;
using UnityEngine;

public class HTTPDownloader
{
	/// <summary>
	/// Default chunk size, and the one always used by the in-memory constructor.
	/// </summary>
	private const int BufferMaxSize = 262144; //256Kb
	private const string TemporaryFileExtension = ".download";

	private Thread _thread;
	
	/// <summary>
	/// None while running, then Done or Error. Done is also set for a reply other than 200, in
	/// which case nothing is read or saved.
	/// </summary>
	public enum State {None, Done, Error};

	private string _url;
	private string _pathToSave;
	private bool _streamToFile;

	/// <summary>
	/// Serves as the read buffer. After an in-memory download it holds the whole body; after a file
	/// download it is set to null.
	/// </summary>
	private byte[] _bytes = null;
	/// <summary>
	/// Written by the worker thread and read every frame by the coroutine.
	/// </summary>
	private volatile State _downloadState;
	private volatile float _progress;
	private volatile int _bytesRead;
	private volatile int _totalBytes;

	/// <summary>
	/// CRC32 of the bytes received; it stays 0 unless a 200 response was read to its end.
	/// </summary>
	private long _crc;

	/// <summary>
	/// Milliseconds, applied to the request and to each stream read.
	/// </summary>
	private int _timeout = 15000;
	private int _bufferSize = BufferMaxSize;

	private System.Object _lock = new System.Object();

	public HTTPDownloader(string url, string pathToSave, int bufferSize = BufferMaxSize)
	{
		_url = url;
		_pathToSave = pathToSave;
		_bufferSize = bufferSize;
		_streamToFile = true;
	}

	public HTTPDownloader(string url)
	{
		_url = url;
		_pathToSave = String.Empty;
		_streamToFile = false;
	}

	public byte[] Bytes{
		get{
			return _bytes;
		}
	}
	
	public State DownloadState {
		get {lock (_lock) {return _downloadState;}}
		set {lock (_lock) {_downloadState = value;}}
	}
	public float Progress {
		get {lock (_lock) {return _progress;}}
		set {lock (_lock) {_progress = value;}}
	}
	public int BytesRead {
		get {lock (_lock) {return _bytesRead;}}
		set {lock (_lock) {_bytesRead = value;}}
	}
	public int TotalBytes {
		get {lock (_lock) {return _totalBytes;}}
		set {lock (_lock) {_totalBytes = value;}}
	}
	
	public long Crc{
		get { return _crc; }
	}

	/// <summary>
	/// Resets the state before the connectivity check, so an offline device ends the polling loop
	/// at once with Error and no thread.
	/// </summary>
	private void Download()
	{
		_progress = 0;
		_downloadState = State.None;

		if (!PlatformUtils.IsConnected())
		{
			_downloadState = State.Error;
			return;
		}

		_thread = new Thread(Get);
		_thread.Start();
	}

	/// <summary>
	/// The callback gets Progress times scale, so a 0.75 scale shows a half-finished download as
	/// 0.375. It is not called on the frame where the state changes.
	/// </summary>
	public IEnumerator Download (Action<float, int, int> progressionFeedback = null, float scale = 1.0f)
	{
		Download();
		while(_downloadState == State.None)
		{
			// update placebo progress bar
			if(progressionFeedback != null)
			{
				progressionFeedback(Progress * scale, BytesRead, TotalBytes);
			}
			
			yield return null;
		}
	}

	private void Get()
	{
		HttpWebResponse response = null;
		FileStream fileStream = null;
		MemoryStream memoryStream = null;
		Stream responseStream = null;

		var tempFilePath = _pathToSave + TemporaryFileExtension;

		try
		{
			var crcCheck = new Crc32();
			var webRequest = WebRequest.Create(_url) as HttpWebRequest;
			// Asks for a fresh copy rather than a cached one.
			webRequest.Headers[HttpRequestHeader.CacheControl] = "no-cache";
			webRequest.Headers[HttpRequestHeader.AcceptEncoding] = "*";

			webRequest.Timeout = _timeout;
			response = webRequest.GetResponse() as HttpWebResponse;

			if(response.StatusCode == HttpStatusCode.OK)
			{
				responseStream = response.GetResponseStream();
				if(responseStream.CanTimeout) responseStream.ReadTimeout = _timeout;

				BytesRead = 0;
				// ContentLength is -1 when the server sends no length, and TotalBytes then takes
				// that value.
				var totalBytes = response.ContentLength;
				TotalBytes = (int)totalBytes;

				if(_streamToFile)
				{
					fileStream = new FileStream(tempFilePath, FileMode.Create);
					_bytes = new byte[_bufferSize];
				}
				else
				{
					memoryStream = new MemoryStream();
					_bytes = new byte[_bufferSize];
				}

				int bytesRead = 0;
				while((bytesRead = responseStream.Read(_bytes, 0, _bytes.Length)) > 0)
				{
					// The checksum covers exactly the bytes received, so callers can compare it
					// without reading the file again.
					crcCheck.Update(new ArraySegment<byte>(_bytes, 0, bytesRead));

					BytesRead += bytesRead;
					if(_streamToFile)
					{
						fileStream.Write(_bytes, 0, bytesRead);
					}
					else
					{
						memoryStream.Write(_bytes, 0, bytesRead);
					}

					Progress = (float)BytesRead / (float)totalBytes;
				}

				if(_streamToFile)
				{
					fileStream.Flush();
					fileStream.Close();
				}
				else
				{
					memoryStream.Flush();
					memoryStream.Close();
					// Replaces the read buffer with the complete body that Bytes exposes.
					_bytes = memoryStream.ToArray();
				}

				responseStream.Close();
				_crc = crcCheck.Value;

				if(_streamToFile)
				{
					// The target is replaced only once the whole body is on disk, so an
					// interrupted download leaves any earlier file in place.
					FileHelper.RenameFile(tempFilePath, _pathToSave);
				}

				Progress = 1.0f;
			}

			response.Close();
			// Set last, so the polling coroutine sees Done only after Bytes, Crc and the file are
			// final.
			DownloadState = State.Done;
		}
		catch(Exception e)
		{
			UnityEngine.Debug.Log("HTTP GET error: " + e.Message);

			if(fileStream != null) fileStream.Close();
			if(memoryStream != null) memoryStream.Close();
			if(responseStream != null) responseStream.Close();
			if(response != null) response.Close();
			// Removes the partial temporary file; the target path itself is left alone on error.
			if(_streamToFile) FileHelper.DeleteFile(tempFilePath);

			DownloadState = State.Error;
		}

		// File mode leaves Bytes null even after success, so only in-memory callers can read the
		// body from it.
		if(_streamToFile) _bytes = null;
	}


	private void Get2()
	{
		Uri uri = new Uri(_url);
		string req = uri.AbsolutePath;
		string host = uri.Host;
		
		Debug.Log(host + " : " + req);
		
		string webReqString = "GET " + req + " HTTP/1.1\r\n" + 
							  "Host: " + host + "\r\n" +
							  "User-Agent: undefined\r\n" +
							  "Connection: close\r\n\r\n";
		Debug.Log(webReqString);
		
		Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
		socket.Connect(host, 80);
		
		NetworkStream networkStream = new NetworkStream(socket);
		
		byte[] bytesToSend = Encoding.Default.GetBytes(webReqString);
		networkStream.Write(bytesToSend, 0, bytesToSend.Length);
		
		BinaryReader bReader = new BinaryReader(networkStream, Encoding.Default);
		
		// get headers...
		string headers = "";
		string hLine;
		do {
			hLine = "";
			char ch = '\0';
			while (true) {
				ch = bReader.ReadChar();
				if (ch == '\r')
					break;
				hLine += ch;
			}
			ch = bReader.ReadChar(); //'\n'
			headers += hLine + "\r\n";
		} while (hLine.Length > 0);

		Debug.Log(headers);
		
		if (headers.Contains("200 OK")) 
		{
			// read in binary data...
			Regex rgx = new Regex(@"(?<=Content-Length:\s)\d+", RegexOptions.IgnoreCase);
			uint len = uint.Parse(rgx.Match(headers).Value);
			FileStream fileStream = new FileStream(_pathToSave, FileMode.Create);
			byte[] bytes = new byte[_bufferSize];
			int i = 0;
			
			while (i < len) 
			{
				if(networkStream.DataAvailable) 
				{
					int bytesRead = networkStream.Read(bytes, 0, bytes.Length);
					i += bytesRead;
					fileStream.Write(bytes, 0, bytesRead);
				}
				Progress = (i / (float)len);
			}
			fileStream.Flush();
			fileStream.Close();
		}
		
		Progress = 1;
		
		socket.Close();			
		DownloadState = State.Done;
	}
}
