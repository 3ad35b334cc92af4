/*
 * Checks whether a TCP endpoint named by a URI accepts connections within a time limit. Check
 * starts a worker thread that runs CheckAddressAvailability and sets workerDoneEvent only on
 * success. It then waits on that event for the timeout and aborts the worker if it has not
 * finished. CheckAddressAvailability can also be called directly, and then has no time limit of
 * its own.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Net.Sockets;
using System.Runtime.Serialization;

namespace Torsalin.Common.Net
{	
	[DataContract]
	internal class AddressChecker : IDisposable
	{
		private bool disposed;
		private int defaultTimeout = 5000; 
		protected Thread workThread;
		protected ManualResetEvent workerDoneEvent = new ManualResetEvent(false);

		private string fullAddress;
		private int timeout;

		#region Constructor
		public AddressChecker(string fullAddress, int timeout)
		{
			this.fullAddress = fullAddress;
			// Timeouts above defaultTimeout are capped at 5000 ms; zero and negative values are
			// kept as given and passed on to WaitOne.
			if(0 < timeout && timeout > defaultTimeout)
			{
				this.timeout = defaultTimeout;
				return;
			}
			this.timeout = timeout;
		}

		~AddressChecker()
		{
			Dispose(false);
		}
		#endregion

		#region IDisposable Members
		public void Dispose()
		{
			Dispose(true);

			// System.GC.SuppressFinalize takes this object off the finalization queue 
			// and prevents finalization code for this object from executing a second time.
			System.GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				
				// Dispose of the manually managed resources in this block.
				if (workerDoneEvent != null)
				{
					// Closed on both the Dispose and the finalizer paths; Check needs this event,
					// so the object cannot check after disposal.
					workerDoneEvent.Close();
					workerDoneEvent = null;
				}

				disposed = true;
			}

		}
		#endregion

		public bool Check()
		{
			bool res = false;
			StartInternalThread();

			// True only if the worker connected within the timeout; a refused or unresolvable
			// address leaves the event unset, so the wait lasts the full timeout.
			if (workerDoneEvent.WaitOne(timeout))
			{
				res = true;
			}

			// Join(0) does not wait, so a worker still running is aborted; the field is cleared so
			// the next Check starts a fresh thread.
			StopInternalThread(0);
			return res;
			
		}


		// Starts the internal thread, ensuring it was not running before
		private void StartInternalThread()
		{
			if (workThread != null)
			{
				return; // Internal thread already running.
			}
			// Cleared so that a success from an earlier Check does not count for this one.
			workerDoneEvent.Reset();
			workThread = new Thread(new ThreadStart(ThreadProc));
			workThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
			try
			{
				workThread.Start();
			}
			catch (Exception)
			{
				workThread = null;
				throw;
			}
		}

		// Stops the internal thread, checks that it was running before
		private void StopInternalThread(int waitTimeout)
		{
			if (workThread == null)
			{
				return; // No internal thread running.
			}
			if (workThread != null && !workThread.Join(waitTimeout))
			{
				workThread.Abort();
			}
			workThread = null;
		}


		private void ThreadProc()
		{
			if (CheckAddressAvailability(fullAddress))
			{
				workerDoneEvent.Set();
			}
		}

		public static bool CheckAddressAvailability(string fullAddress)
		{
			bool res = true;

			try
			{
				Uri uri = new Uri(fullAddress);

				#region получаем ip адрес веб сервиса
				IPAddress iPAddress = null;
				try
				{
					// Localhost names map straight to the loopback address; other hosts are parsed
					// as IP literals and, if that fails, resolved by DNS, taking the first address
					// returned.
					if (string.Equals("localhost", uri.Host.ToLower()) || string.Equals("127.0.0.1", uri.Host.ToLower()))
					{
						iPAddress = IPAddress.Loopback;
					}
					else
					{
						iPAddress = IPAddress.Parse(uri.Host);
					}
				}
				catch
				{
					try
					{
						iPAddress = Dns.GetHostAddresses(uri.Host)[0];
					}
					catch
					{
						// A host that cannot be resolved is reported as unavailable.
						res = false;
						return res;
					}
				}
				#endregion

				// IPv4 TCP socket connecting on uri.Port, which is the scheme's default port, for
				// example 80 for http, when the URI gives none.
				using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
				{
					socket.Connect(iPAddress, uri.Port);
					if (socket.Connected)
					{
						res = true;
					}
				}
			}
			catch (SocketException sockEx)
			{
				// Every socket error, refused or otherwise, reports unavailable, as do all other
				// exceptions, including an invalid URI.
				if (sockEx.ErrorCode == 10061)
				{
					res = false;
				}
				else
				{
					res = false;
				}
			}
			catch (Exception)
			{
				res = false;
			}

			return res;
		}
		
	}
}
