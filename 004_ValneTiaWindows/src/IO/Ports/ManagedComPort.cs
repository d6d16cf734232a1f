/*
 * Wraps a SerialPort as a connection medium. The port's DataReceived handler reads the waiting
 * bytes and hands them to a DataReceivedCallbackProcessor, whose own DataReceived is re-raised
 * from this object. Open validates the name, attaches the port handlers and opens the port; under
 * Mono it also starts a polling thread that drives the same read handler. Close detaches the
 * handlers and closes the port, the port settings pass straight through to the SerialPort, and
 * Write raises DataSent after writing.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Diagnostics;
using ValneTia.IO.Ports;
using ValneTia.Logging;
using ValneTia.Common.ExtensionMethods;

namespace ValneTia.Windows.IO.Ports
{
	public class ManagedComPort : IConnectionMedium, IDisposable
	{
		#region Events
		public event ByteDataEventHandler DataReceived;
		public event ByteDataEventHandler DataSent;
		public event SerialErrorReceivedEventHandler ErrorReceived;
		#endregion

		#region Instance Variables
		protected SerialPort connection;
		/// <summary>
		/// Created once per instance and disposed in Dispose; its event is the only source of this
		/// object's DataReceived.
		/// </summary>
		private readonly DataReceivedCallbackProcessor data_processor;
		#endregion

		public ManagedComPort()
			: base()
		{
			data_processor = new DataReceivedCallbackProcessor();
			data_processor.DataReceived += data_processor_DataReceived;
			connection = new SerialPort();
		}

		void data_processor_DataReceived(object sender, byte[] data)
		{
			if (DataReceived != null)
				DataReceived(sender, data);
		}

		void connection_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			// Reads exactly the bytes reported as waiting; if none were waiting, the buffer is
			// empty, Read returns 0 and nothing is queued. The event args are not used, which lets
			// PollReceived pass null.
			int sz = connection.BytesToRead;
			byte[] data = new byte[sz];
			int len = connection.Read(data, 0, sz);
			if (len == 0)
				return;
			// Read may return fewer bytes than reported, e.g. 8 waiting but 5 read; the buffer is
			// then cropped to the count read before it is queued.
			if (len < sz)
				data = data.Crop(0, len);
			data_processor.QueueData(data);
		}

		void connection_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
		{
			if (ErrorReceived != null)
				ErrorReceived(sender, e);
		}

		#region Methods
		public virtual void Open()
		{
			if (PortName == null)
				throw new NullReferenceException("You must provide a port name.");
			// The port name is matched ignoring case, e.g. "com3" matches "COM3".
			// A port that the system does not list may be a path (a pty off Windows).
			if (!Array.Exists(GetPortNames(), port => port.ToUpper() == PortName.ToUpper()) && !System.IO.File.Exists(PortName))
				throw new ArgumentException("An invalid port name was provided.");
			// An open connection is closed first, since SerialPort.Open throws on a port that is
			// already open.
			if (connection.IsOpen)
			{
				Logger.Debug("Closing the previous COM Port connection on " + PortName + ".");
				connection.Close();
			}
			Logger.Debug("Opening COM Port " + PortName);
			connection.DataReceived += connection_DataReceived;
			connection.ErrorReceived += connection_ErrorReceived;
			connection.Open();
			if (Type.GetType("Mono.Runtime") != null)
				new System.Threading.Thread(PollReceived) { IsBackground = true, Name = "ManagedComPort " + PortName }.Start();
		}

		/// <summary>
		/// Mono never raises SerialPort.DataReceived: there this thread raises the same handler
		/// while bytes wait, until the port closes.
		/// </summary>
		void PollReceived()
		{
			try
			{
				while (connection.IsOpen)
				{
					if (connection.BytesToRead > 0)
						connection_DataReceived(connection, null);
					else
						System.Threading.Thread.Sleep(5);
				}
			}
			catch (Exception)
			{
				// Closed while reading.
			}
		}

		public void Close()
		{
			if (IsOpen)
			{
				Logger.Debug("Closing COM Port " + PortName);
				// Handlers are detached before closing so a later Open can attach them again
				// without doubling them.
				connection.DataReceived -= connection_DataReceived;
				connection.ErrorReceived -= connection_ErrorReceived;
				connection.Close();
			}
		}

		public void Write(byte[] data)
		{
			// The whole array is written before DataSent is raised, with this object as sender and
			// the same array as data.
			connection.Write(data, 0, data.Length);
			if (DataSent != null)
				DataSent(this, data);
		}

		#endregion

		#region Properties
		public string PortName
		{
			get { return connection.PortName; }
			set { connection.PortName = value; }
		}

		public bool IsOpen
		{
			get { return connection.IsOpen; }
		}

		public int BaudRate
		{
			get { return connection.BaudRate; }
			set { connection.BaudRate = value; }
		}

		public Parity Parity
		{
			get { return connection.Parity; }
			set { connection.Parity = value; }
		}

		public StopBits StopBits
		{
			get { return connection.StopBits; }
			set { connection.StopBits = value; }
		}

		public int DataBits
		{
			get { return connection.DataBits; }
			set { connection.DataBits = value; }
		}

		public Handshake Handshake
		{
			get { return connection.Handshake; }
			set { connection.Handshake = value; }
		}
		#endregion

		#region IDisposable Members
		public void Dispose()
		{
			if (IsOpen)
				Close();
			data_processor.DataReceived -= data_processor_DataReceived;
			data_processor.Dispose();
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// Sorted with the default string comparison, so e.g. "COM10" comes before "COM2".
		/// </summary>
		public static string[] GetPortNames()
		{
			var ports = SerialPort.GetPortNames();
			Array.Sort(ports);
			return ports;
		}
		#endregion

		#region IConnectionMedium Members
		public string DisplayString
		{
			get { return PortName; }
		}
		#endregion
	}
}
