/*
 * Wraps calls to a synchronization REST service for one process space, and caches one instance per
 * ProcessSpaceId. Each public call runs its request on a background thread, which writes any
 * result or exception into captured locals. The call then waits through ExecuteWithTimeout and
 * rethrows a failure as an Exception whose message starts with the resolved host name. Timings and
 * results go to a tracer named "SyncService".
 */
using SOLNONEX.Innovator.API.client;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.Core.Logging;
using SOLNONEX.Innovator.Core.Registry;
using SOLNONEX.Innovator.InnoSyncRestServices.Util;
using SOLNONEX.Innovator.Nls;
using SOLNONEX.Innovator.Util.Public;
using SOLNONEX.Innovator.Util.RegistryManager;
using SOLNONEX.Innovator.Util.Windows;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Process;

public class SyncService
{
	/// <summary>
	/// Wait limit in milliseconds: the registry value in seconds, with 0 treated as 2, so an unset
	/// entry gives 2000.
	/// </summary>
	private static readonly int SYNC_TIMEOUT;

	private static readonly Dictionary<string, SyncService> SYNC_SERVICE_DICT;

	private readonly InoProgramSync _sync;

	private readonly InitInnoSyncAPI _innoSyncApi;

	private static Tracer _tracer;

	private string HostName { get; }

	private string IpAdr => ((InoProgram)_sync).IpAdr;

	private int Port => _sync.Port;

	private string ProcessSpaceId => _sync.ProcessSpaceId;

	private string ErrorMsg { get; set; }

	static SyncService()
	{
		SYNC_SERVICE_DICT = new Dictionary<string, SyncService>();
		SYNC_TIMEOUT = RegistryManager.GetIntValue(RegistryEntry.InnoSyncTimeout);
		if (SYNC_TIMEOUT == 0)
		{
			SYNC_TIMEOUT = 2;
		}
		SYNC_TIMEOUT *= 1000;
	}

	/// <summary>
	/// Lookup runs under a lock on the dictionary. The first sync object seen for a ProcessSpaceId
	/// decides host and port, and later calls with the same id get that cached instance.
	/// </summary>
	public static SyncService Get(InoProgramSync sync)
	{
		lock (SYNC_SERVICE_DICT)
		{
			string processSpaceId = sync.ProcessSpaceId;
			if (!SYNC_SERVICE_DICT.ContainsKey(processSpaceId))
			{
				SYNC_SERVICE_DICT.Add(processSpaceId, new SyncService(sync));
			}
			return SYNC_SERVICE_DICT[processSpaceId];
		}
	}

	/// <summary>
	/// If HostName cannot be resolved, the name found by reverse lookup of IpAdr is used instead,
	/// or else the IP address itself. The chosen name forms the base URL and the trace text.
	/// </summary>
	private SyncService(InoProgramSync sync)
	{
		string msg = $"SyncService({((InoProgram)sync).HostName}.{sync.Port})";
		_sync = sync;
		HostName = ((InoProgram)sync).HostName;
		if (SystemUtils.GetIPAddress(HostName, true, true) == null)
		{
			string hostNameByIp = SystemUtils.GetHostNameByIp(IpAdr);
			if (!string.IsNullOrEmpty(hostNameByIp))
			{
				HostName = hostNameByIp;
				msg = $"{msg} -> ({HostName}.{Port})";
			}
			else
			{
				HostName = IpAdr;
				msg = $"{msg} -> ({HostName}.{Port})";
			}
		}
		_innoSyncApi = new InitInnoSyncAPI($"http://{HostName}:{Port}/");
		Trace(msg);
	}

	public void SynchronizeBpanda()
	{
		long ticks = DateTime.Now.Ticks;
		string msg = "Synchronize(" + ProcessSpaceId + ")";
		Exception exception = null;
		Thread thread = new Thread(delegate()
		{
		});
		ExecuteWithTimeout(ticks, msg, thread, 0);
		if (exception != null)
		{
			ThrowException(exception);
		}
		Trace(ticks, msg, "ok");
	}

	public void TrackProcessImportActivity(string activityId, int timeout = 0)
	{
		long startTime = DateTime.Now.Ticks;
		string traceText = $"TrackProcessImportActivity({HostName}.{Port},{ProcessSpaceId})";
		Exception exception = null;
		Thread thread = new Thread(delegate()
		{
			try
			{
				// Runs on the worker thread. A failure is stored in the captured exception and
				// read after the join.
				_innoSyncApi.InitActivity().ProcessImportActivity(activityId, 0);
			}
			catch (Exception ex)
			{
				exception = SetError(startTime, traceText, ex);
			}
		});
		ExecuteWithTimeout(startTime, traceText, thread, timeout);
		if (exception != null)
		{
			ThrowException(exception);
		}
		Trace(startTime, traceText);
	}

	public string GetLogFile(int timeout = 0)
	{
		long startTime = DateTime.Now.Ticks;
		string traceText = $"GetLogFile({HostName}.{Port},{ProcessSpaceId})";
		Exception exception = null;
		string strResult = null;
		Thread thread = new Thread(delegate()
		{
			try
			{
				// A null response or null content leaves strResult null, which the trace reports
				// as "(null)".
				strResult = _innoSyncApi.InitInfo().GetLogFileInfo(null, 0)?.FileContent;
			}
			catch (Exception ex)
			{
				exception = SetError(startTime, traceText, ex);
			}
		});
		ExecuteWithTimeout(startTime, traceText, thread, timeout);
		if (exception != null)
		{
			ThrowException(exception);
		}
		Trace(startTime, traceText, (strResult != null) ? $"{strResult.Length} Bytes" : "(null)");
		return strResult;
	}

	/// <summary>
	/// The timeout can only be raised above SYNC_TIMEOUT, never lowered. With SYNC_TIMEOUT 2000,
	/// passing 0 or 1000 waits 2000 ms, while passing 5000 waits 5000 ms.
	/// </summary>
	private void ExecuteWithTimeout(long startTime, string traceText, Thread thread, int timeout)
	{
		if (timeout == 0 || timeout < SYNC_TIMEOUT)
		{
			timeout = SYNC_TIMEOUT;
		}
		object value = MouseCursor.RegisterUntimedBusyObject(thread);
		// As a background thread, a request that never returns does not keep the process alive
		// after the timeout abandons it.
		thread.IsBackground = true;
		thread.Start();
		thread.Join(timeout);
		MouseCursor.UnregisterUntimedBusyObject(value);
		// The thread is still running after Join, so the wait timed out. The error is logged and
		// traced, then thrown; the caller's own exception check is never reached.
		if (thread.IsAlive)
		{
			Exception ex = new TimeoutException(NlsErr.TimeoutExceptionText);
			SetError(startTime, traceText, ex);
			ThrowException(new TimeoutException());
		}
		// Runs only when the thread finished in time, even if the request itself failed.
		ClearError();
	}

	private void ThrowException(Exception exception)
	{
		throw new Exception(GetErrMsg(exception));
	}

	private string GetErrMsg(Exception exception)
	{
		return HostName + "\n\n" + exception.Message;
	}

	/// <summary>
	/// Returns the same exception, so the worker thread can store it for the caller to rethrow.
	/// </summary>
	private Exception SetError(long startTime, string traceText, Exception ex)
	{
		ErrorMsg = ex.Message;
		Logger.ExceptionOut(HostName, ex, false);
		Trace(startTime, traceText, ErrorMsg);
		return ex;
	}

	private void ClearError()
	{
		ErrorMsg = null;
	}

	/// <summary>
	/// Created on first use.
	/// </summary>
	private static Tracer Tracer => _tracer ?? (_tracer = Tracer.Get("SyncService"));

	private static void Trace(string msg, string result = null, bool withStack = false)
	{
		if (result != null)
		{
			msg = msg + " -> " + result;
		}
		Tracer.Print(msg, withStack);
	}

	private static void Trace(long startTime, string msg, string result = null)
	{
		if (result != null)
		{
			msg = msg + " -> " + result;
		}
		Tracer.PrintTime(startTime, msg, false);
	}
}
