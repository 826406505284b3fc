/*
 * Queues server requests and sends them one at a time as HTTP POSTs from a coroutine, serializing
 * each Request with DefaultSerializer and posting it to ServerUrl plus the request's type name.
 * SendCommand enqueues, and SendNextCommand starts a send only when no command is in flight, so
 * lastCommand acts as the single busy flag. When a send finishes, the subclass gets the decoded
 * Response in ParseServerResponse; on an error or timeout it gets WWWRequestError instead.
 * ResponseHandler fans reply data out to handlers registered per request type. The RSA helpers
 * encrypt strings with the embedded public key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using Galnevia.Common;
using UnityEngine;

public abstract class ServerService<T> : Singleton<T> where T : MonoBehaviour
{
	/// <summary>
	/// Time the previous send ended; BeginSendCommand waits until mMinimumRequestDuration
	/// milliseconds have passed since then.
	/// </summary>
	protected DateTime lastResponseTime;
	protected SignalDispatcher commandDispatcher;
	protected SignalDispatcher responseDispatcher;
	protected DefaultSerializer<ICommand> serializer;
	/// <summary>
	/// The command being sent, or null when idle. Nothing in this class clears it, so until it is
	/// reset elsewhere SendNextCommand starts no further request.
	/// </summary>
	protected RequestCommand lastCommand = null;
	protected float mMinimumRequestDuration  = CommonData.requestIntervalTime;

	public Queue<RequestCommand> queRequest = new Queue<RequestCommand>();

	/// <summary>
	/// Seconds a send may run before it is abandoned as timed out.
	/// </summary>
	public float timeout = 20;

	/// <summary>
	/// XML-encoded key read by FromXmlString in both RSA helpers.
	/// </summary>
	protected string RSAPublicKey =
		"<RSAKeyValue><Modulus>twhblfaR8KbgXUKx4kVj/jx8I30kVrJYYP+dJJUnPLyWmzEj8jksXg+WkIX0H8ty3UkbRgAbCtZdSA4deFBaa7l1Aym+TF2qcxkzkXSA8OM3TiQ8t1cMKfeXvikCoZ8EyyU5ts6M4HJBVNf6uVGgPPWYDZLjgMrGtjRNVEqbp8c=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

	public string ServerUrl
	{
		get;
		set;
	}

	public bool IsRunning
	{
		// True while a command is in flight or still waiting in the queue.
		get { return lastCommand != null || queRequest.Count != 0; }
	}

	public void Awake()
	{
		serializer = new DefaultSerializer<ICommand>();
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Matches the exact request type, not subclasses, and checks the in-flight command before the
	/// queue.
	/// </summary>
	public virtual bool ContainsRequest(Type type)
	{
		if (lastCommand != null && lastCommand.serverRequest.GetType() == type)
		{
			return true;
		}

		if (queRequest != null && queRequest.Count > 0)
		{
			foreach (var r in queRequest)
			{
				if (r.serverRequest.GetType() == type)
				{
					return true;
				}
			}
		}

		return false;
	}

	//--------------------------回應處理程序
	protected abstract void ParseServerResponse(RequestCommand cmd, Response res);

	/// <summary>
	/// Data is dispatched only when present, keyed by the request's type: response handlers run
	/// first, then command handlers. The per-call callback runs even when data is null.
	/// </summary>
	protected virtual void ResponseHandler(ServerServiceEvent evt, Request req, Action<ServerServiceEvent> callback)
	{
		Type reqType = req.GetType();
		if (evt.data != null)
		{
			if (responseDispatcher != null)
			{
				responseDispatcher.Dispatch(reqType, evt.data);
			}

			if (commandDispatcher != null)
			{
				commandDispatcher.Dispatch(reqType, evt.data);
			}
		}

		if (callback != null)
		{
			callback(evt);
		}
	}

	public void AddResponseHandler<U>(Action<System.Object> handler, int priority = 0, bool isOnce = false)
		where U : Request
	{
		this.AddResponseHandler(typeof (U), handler, priority, isOnce);
	}

	/// <summary>
	/// The dispatcher is created on first registration; removing a handler before any registration
	/// does nothing.
	/// </summary>
	public void AddResponseHandler(Type type, Action<System.Object> handler, int priority = 0, bool isOnce = false)
	{
		if (responseDispatcher == null)
		{
			responseDispatcher = new SignalDispatcher();
		}
		responseDispatcher.AddHandler(type, handler, priority, isOnce);
	}

	public void RemoveResponseHandler<U>(Action<System.Object> handler) where U : Request
	{
		RemoveResponseHandler(typeof (U), handler);
	}

	public void RemoveResponseHandler(Type type, Action<System.Object> handler)
	{
		if (responseDispatcher == null)
			return;
		responseDispatcher.RemoveHandler(type, handler);
	}

	public void AddCommandHandler<U>(Action<System.Object> handler, int priority = 0, bool isOnce = false)
		where U : Request
	{
		this.AddCommandHandler(typeof (U), handler, priority, isOnce);
	}

	public void AddCommandHandler(Type type, Action<System.Object> handler, int priority = 0, bool isOnce = false)
	{
		if (commandDispatcher == null)
		{
			commandDispatcher = new SignalDispatcher();
		}
		commandDispatcher.AddHandler(type, handler, priority, isOnce);
	}

	public void RemoveCommandHandler<U>(Action<System.Object> handler) where U : Request
	{
		RemoveCommandHandler(typeof (U), handler);
	}

	public void RemoveCommandHandler(Type type, Action<System.Object> handler)
	{
		if (commandDispatcher == null)
			return;
		commandDispatcher.RemoveHandler(type, handler);
	}

	/// <summary>
	/// Queues the request and tries to send at once; if a command is already in flight, the request
	/// waits its turn.
	/// </summary>
	public virtual void SendCommand(Request req, Action<ServerServiceEvent> responseCallback = null)
	{
		RequestCommand cmd = new RequestCommand();
		cmd.callBackFunction = responseCallback;
		cmd.serverRequest = req;
		queRequest.Enqueue(cmd);
		SendNextCommand();
	}

	/// <summary>
	/// Returns without action while a command is in flight or the queue is empty, which keeps
	/// requests strictly sequential.
	/// </summary>
	protected void SendNextCommand()
	{
		if (lastCommand != null || queRequest.Count <= 0)
			return;
		StartCoroutine(BeginSendCommand(queRequest.Dequeue()));
	}

	/// <summary>
	/// Marks the command as in flight and, unless it is silent, shows the loading window and blocks
	/// clicks until the reply or timeout.
	/// </summary>
	protected virtual IEnumerator BeginSendCommand(RequestCommand cmd)
	{
		lastCommand = cmd;
		if (!cmd.isSilent)
		{
			Singleton<UIManager>.Instance.Open(UIName.Loading, null);
			UIHelper.UseClick = false;
		}

		var nowTime = DateTime.Now;
		double cdTimeSpec = this.mMinimumRequestDuration;
		double costTime = (nowTime - lastResponseTime).TotalMilliseconds;
		// Remaining cooldown in milliseconds. Example: with a 500 ms minimum and the last response
		// 200 ms ago, coldDown is 300, so the loop polls each frame until 300 ms pass.
		double coldDown = cdTimeSpec - costTime;
		if (coldDown > 0)
		{
			var timeup = nowTime.AddMilliseconds(coldDown);

			while (nowTime < timeup)
			{
				yield return 10;
				nowTime = DateTime.Now;
			}
		}

		Request req = cmd.serverRequest;
		var reqName = req.GetType().Name;
		// Posts the serialized request body to a URL that ends in the request's class name.
		using (WWW www = new WWW(ServerUrl + reqName, serializer.Serialize(req).ToByteArray()))
		{
			Debug.Log(string.Format("Client送出封包, Request={0}, URL={1}", req.GetType(), www.url));
			var reqTime = DateTime.Now;
			bool isTimeout = false;
			// Reachability is read once. If the network is unreachable at the start, the loop
			// keeps polling until timeout seconds pass.
			bool isDisconnect = Application.internetReachability == NetworkReachability.NotReachable;
			while (isDisconnect || (!www.isDone && string.IsNullOrEmpty(www.error)))
			{
				yield return 10;
				var diffTime = DateTime.Now - reqTime;
				if (diffTime.TotalSeconds > timeout)
				{
					isTimeout = true;
					break;
				}
			}

			// Recorded after success, error and timeout alike, so the next send's cooldown counts
			// from here.
			lastResponseTime = DateTime.Now;
			if (!cmd.isSilent)
			{
				Singleton<UIManager>.Instance.Close(UIName.Loading, false);
				UIHelper.UseClick = true;
			}

			if (!isTimeout && string.IsNullOrEmpty(www.error))
			{
				object resData = null;
				byte[] bytes = www.bytes;

				// A failed deserialization is logged and leaves resData null, and a result that is
				// not a Response also becomes null; in both cases ParseServerResponse receives
				// null.
				try
				{
					resData = serializer.DeSerialize(bytes);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}

				Response serverRes = resData as Response;

				ParseServerResponse(cmd, serverRes);
			}
			else
			{
				WWWRequestError(req, isTimeout ? "Time out" : www.error);
			}
		}
	}

	protected virtual void WWWRequestError(Request req, string error)
	{
		Debug.LogError(error + ", " + this.ServerUrl);
	}

	public string RSAEncrypt(string data, bool fOAEP = false)
	{
		return this.RSACryptor(Encoding.UTF8.GetBytes(data), fOAEP);
	}

	/// <summary>
	/// Encrypts the whole array in one call, so the data must fit in a single RSA block; longer
	/// input goes through RSAEncryptData.
	/// </summary>
	public string RSACryptor(byte[] data, bool fOAEP = false)
	{
		RSACryptoServiceProvider RSAProvider = new RSACryptoServiceProvider();

		RSAProvider.FromXmlString(RSAPublicKey);

		return Convert.ToBase64String(RSAProvider.Encrypt(data, fOAEP));
	}

	/// <summary>
	/// Splits the UTF-8 bytes into chunks of at most encryptionBufferSize bytes, encrypts each
	/// chunk separately and writes decryptionBufferSize bytes of each ciphertext before Base64
	/// encoding, so decryptionBufferSize must equal the ciphertext block length. Example: 300 bytes
	/// become chunks of 117, 117 and 66, which gives three blocks and 384 bytes before encoding. An
	/// empty string still yields one block.
	/// </summary>
	public string RSAEncryptData(string data, bool fOAEP = false, int encryptionBufferSize = 117,
		int decryptionBufferSize = 128)
	{
		RSACryptoServiceProvider RSAProvider = new RSACryptoServiceProvider();

		RSAProvider.FromXmlString(RSAPublicKey);

		// 加密字串資料(可允許其他任意格式)
		byte[] byteData = Encoding.UTF8.GetBytes(data);

		using (var memoryStream = new MemoryStream())
		{
			byte[] dataRow = new byte[encryptionBufferSize];
			int offset = 0;
			int size = dataRow.Length;
			// 依序每 encryptionBufferSize 長度進行加密
			while (true)
			{
				// 判斷剩餘長度能否夠 encryptionBufferSize
				if ((offset + size) > byteData.Length)
				{
					size = byteData.Length - offset;
				}

				// 重新宣告剩餘長度 buffer
				dataRow = new byte[size];

				// 複製剩餘長度至 dataRow
				Array.Copy(byteData, offset, dataRow, 0, size);

				// 增加位移偏移量
				offset += size;


				// 進行加密
				byte[] contecntByteArray = RSAProvider.Encrypt(dataRow, fOAEP);

				// 寫入記憶體資訊
				memoryStream.Write(contecntByteArray, 0, decryptionBufferSize);

				// 清除複製長度的 buffer
				Array.Clear(dataRow, 0, size);

				// 當偏移量 >= 資料長度，break
				if (offset >= byteData.Length)
				{
					break;
				}
			}

			// 將記憶體資訊轉成 Base64 格式，進行傳遞
			string base64String = Convert.ToBase64String(memoryStream.ToArray());

			return base64String;
		}
	}
}

/// <summary>
/// One queued send: the request, its optional completion callback, and whether the loading window
/// is shown.
/// </summary>
public sealed class RequestCommand
{
	public Action<ServerServiceEvent> callBackFunction;
	public Request serverRequest;
	/// <summary>Sent without the loading screen and click block (background syncs).</summary>
	public bool isSilent;
}
