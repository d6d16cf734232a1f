/*
 * Frames outgoing Kenwood command packets between STX and ETX bytes, writes them to the connection
 * medium, and blocks the sender until the radio answers with the same sequence number or 5.5
 * seconds pass. The receive path splits incoming bytes into frames and strips the trailing
 * two-digit sequence numbers. A frame that starts with a response code goes to
 * ProcessCommandResponse, which fills the shared current_action_* fields and releases the waiting
 * DoSend. Any other frame is decoded into a KenwoodRxPacket and passed to OnDataReceived.
 * send_lock allows only one outstanding command, and response_lock guards the fields both paths
 * share; Open checks the radio's protocol version right after the medium opens.
 */
using System;
using System.Collections.Generic;
using DrabeLio.Radios.Kenwood.Connectivity.Parsing;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;
using DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders;
using ValneTia.Common.ExtensionMethods;
using ValneTia.Logging;
using ValneTia.Tasks;
using System.Text;
using ValneTia.Windows.IO;
using System.Threading;
using System.Diagnostics;

namespace DrabeLio.Radios.Kenwood.Connectivity
{
	public class KenwoodConnection : Common.Connectivity.Connection<KenwoodRxPacket, KenwoodTxPacket, KenwoodTxPacketResponse>
	{
		private const byte START_FLAG = 0x02;			//Start of Text character
		private const byte STOP_FLAG = 0x03;			//End of Text character

		#region Sender

		private KenwoodPacketEncoderList encoders;
		/// <summary>
		/// Next sequence number to stamp on an outgoing packet; BuildSendData cycles it through 0
		/// to 99, and DoSend calls it only inside send_lock.
		/// </summary>
		private int sequential_num;
        private readonly object response_lock = new object();
        private readonly object send_lock = new object();

        /// <summary>
        /// State of the one command in flight, written by DoSend and by the receive path under
        /// response_lock; current_action_id is the sequence number that incoming replies are
        /// matched against.
        /// </summary>
        private bool current_action_is_reboot;
        private int? current_action_id;
        private int? current_action_rx_seq;
        private ResponseCode? current_action_response;
        /// <summary>
        /// Maps a sent sequence number to its packet type name, used only to name command types in
        /// the mismatch log; an entry is removed when its command completes and is overwritten when
        /// the number comes round again after wrapping.
        /// </summary>
        private Dictionary<int, string> packetsWaitingAck;

        /// <summary>
        /// Manual-reset event that DoSend waits on; ProcessCommandResponse sets it once a matching
        /// final reply arrives, and DoSend resets it before each write.
        /// </summary>
        private ManualResetEvent response_blocker;

        private void InitializeSender()
		{
			encoders = new KenwoodPacketEncoderList();
            packetsWaitingAck = new Dictionary<int, string>();
            sequential_num = 0;

            current_action_id = null;
            current_action_rx_seq = null;
            current_action_response = null;

            response_blocker = new ManualResetEvent(false);
        }

		private void DisposeSender()
		{
			encoders = null;
        }

        /// <summary>
        /// Sends one command and returns its outcome. Response starts at Fail; if the blocker is
        /// set within 5500 ms it takes the matched reply's code and the radio's sequence number,
        /// and on timeout it becomes None. The whole exchange holds send_lock, so concurrent
        /// callers queue and each reply can only belong to the current command.
        /// </summary>
        protected override KenwoodTxPacketResponse DoSend( KenwoodTxPacket packet )
        {
            if( packet == null )
                throw new ArgumentNullException( "packet" );

            #region Variables

            KenwoodTxPacketResponse response = new KenwoodTxPacketResponse();
            int sequence_number;
            byte[] data;
            bool wasSignaled;
            string display;

            #endregion

            #region Lock Sending

            lock( send_lock )
            {
                #region Build packet

                response.InitialPacket = packet;
                response.Response = ResponseCode.Fail;

                data = BuildSendData( packet, out sequence_number );

                display = "SEND: " + packet;
                Logger.Debug(display);
                Console.WriteLine(display);

                //Register the outgoing packet
                lock( response_lock )
                {
                    // For a reboot command the first matching reply is accepted at once, with no
                    // wait for a later status after an acknowledgement.
                    current_action_is_reboot = (packet.GetType() == typeof(Status_RebootRadioCommandPacket));

                    if( !packetsWaitingAck.ContainsKey( sequence_number ) )
                        packetsWaitingAck.Add( sequence_number, packet.GetType().Name );
                    else
                        packetsWaitingAck[ sequence_number ] = packet.GetType().Name;

                    current_action_id = sequence_number;
                    current_action_rx_seq = null;
                    // Cancel starts at Success rather than None; ProcessCommandResponse holds the
                    // sender open after an Acknowledged reply only when this field still holds the
                    // enum's zero value, so this starting value decides that path.
                    current_action_response = (packet.GetType() == typeof(Status_CancelCommandPacket)) ? ResponseCode.Success : ResponseCode.None;
                }

                #endregion

                #region Send  
                // The blocker is reset after the command is registered and before the bytes are
                // written, so a Set left over from an earlier command cannot end this wait early.
                wasSignaled = false;

                //Send the data
                response_blocker.Reset();

                string debugData = BitConverter.ToString(data);
                debugData = debugData.Replace("-", " ");
                Logger.Debug("COM Port Data", "OUT " + debugData);
                connectionMedium.Write(data);

                // True only if ProcessCommandResponse called Set within 5.5 seconds; the result is
                // read back under response_lock because the receive path writes the same fields.
                wasSignaled = response_blocker.WaitOne(5500);

                Console.WriteLine("end wait");

                //If we get a response
                lock (response_lock)
                {
                    if( wasSignaled )
                    {
                        // When signaled, ProcessCommandResponse has filled both fields before
                        // calling Set, so these nullable reads have values.
                        response.Response = current_action_response.Value;
                        response.Radio_Seq = current_action_rx_seq.Value;
                    }
                    else
                    {
                        //If we don't get a response
                        response.Response = ResponseCode.None;
                    }
                }

                #endregion

            }

            #endregion

            #region Response

            return response;

            #endregion
        }

        /// <summary>
        /// Stamps the packet with the current counter before encoding, then wraps the encoded bytes
        /// as START_FLAG, data, STOP_FLAG; for example 4 encoded bytes give a 6-byte frame. The
        /// counter then advances and wraps from 99 to 0, the range that two decimal digits can
        /// hold, matching the two-byte sequence AttemptGetSeqValue reads on the receive path.
        /// </summary>
        private byte[] BuildSendData( KenwoodTxPacket packet, out int sequence_number )
        {
            //Set the Sequence NUmber
            sequence_number = sequential_num;
	        packet.Seq = sequential_num;

            //Encode the packet
            byte[] data = encoders.Encode(packet);

	        //Add start and stop flags
            byte[] finalData = new byte[data.Length + 2];
	        finalData[0] = START_FLAG;
            finalData[finalData.Length - 1] = STOP_FLAG;
	        Buffer.BlockCopy(data, 0, finalData, 1, data.Length);

	        //Increment sequence number
            sequential_num = sequential_num + 1;
	        if (sequential_num >= 100) sequential_num = 0;

            return finalData;
        }

        /// <summary>
        /// Matches a reply to the command in flight and decides whether DoSend may stop waiting.
        /// For example, command 7 receives Acknowledged for 7 while the stored response still holds
        /// the enum's zero value: the code is stored but the blocker stays unset, and a later reply
        /// for 7 overwrites it and releases DoSend. Replies with any other sequence number are only
        /// logged. Returns false only when the lock was not obtained within five seconds.
        /// </summary>
        private bool ProcessCommandResponse( ResponseCode response, int seq, int rx_seq )
        {
            #region Display

            string display = "RESPONSE: " + response + ", " + seq + ", " + rx_seq;
            Logger.Debug(display);
            Console.WriteLine(display);

            #endregion

            bool was_successfull = true;
            // LockWait is handed response_lock and a five-second limit; the lambda's success flag
            // reports whether the lock was taken, and the shared fields are touched only in that
            // case.
            new LockWait(response_lock, TimeSpan.FromSeconds(5), success =>
                {
                    #region if we got the signal

                    if( success )
                    {
                        if( current_action_id != null )
                        {
                            #region if it matches the current action

                            if( seq == current_action_id )
                            {
                                bool keepWaiting = false;
                                // The radio's own sequence number is recorded for every matching
                                // reply, so DoSend reports the latest one.
                                current_action_rx_seq = rx_seq;

                                if (!current_action_is_reboot && current_action_response == 0)
                                {
                                    current_action_response = response;

                                    if (response == ResponseCode.Acknowledged)
                                    {
                                        keepWaiting = true;
                                    }
                                }
                                else
                                {
                                    // we want to override acknowledged when we have the big quantity status that comes after
                                    // the acknowledge
                                    current_action_response = response;
                                }

                                // Only a final reply removes the entry from packetsWaitingAck and
                                // sets the blocker; an Acknowledged first reply leaves both in
                                // place.
                                if (keepWaiting == false)
                                {
                                    if( packetsWaitingAck.ContainsKey( seq ) )
                                        packetsWaitingAck.Remove( seq );

                                    Console.WriteLine("Set()");
                                    #region Release the waiter
                                    response_blocker.Set();
                                    #endregion
                                }
                            }
                            #endregion

                            #region else
                            else
                            {
                                string seqType = packetsWaitingAck.ContainsKey( seq ) ? packetsWaitingAck[ seq ] : "unknown";
                                string currentType = packetsWaitingAck.ContainsKey( current_action_id.Value ) ? packetsWaitingAck[ current_action_id.Value ] : "unknown";

                                if( current_action_id != null )
                                {
                                    Logger.Debug("Incoming SEQ# " + seq + " of type " + seqType + 
                                                    " doesn't match the current current command (SEQ# " + current_action_id + ", Type: " + currentType + ").");
                                }
                            }
                            #endregion
                        }
                    }
                    #endregion

                    #region else
                    else
                    {
                        was_successfull = false;
                        Logger.Debug("Lock failed. Timeout.");
                    }
                    #endregion
                } );

            return was_successfull;
        }

        #endregion

        #region Receiver

        private KenwoodPacketDecoderList decoders;

        private void InitializeReceiver()
		{
            decoders = new KenwoodPacketDecoderList();
        }

		private void DisposeReceiver()
		{
			decoders = null;
	    }

		/// <summary>
		/// Splits a chunk of received bytes into STX/ETX frames and sends each complete frame to
		/// ProcessPacket. A STOP_FLAG with no START_FLAG earlier in this chunk, or a START_FLAG
		/// arriving while bytes are still buffered, is reported through OnDataErrorOccurred. The
		/// bytes after the last STOP_FLAG are returned unprocessed: 02 41 03 02 42 handles 02 41
		/// and returns 02 42.
		/// </summary>
		protected override byte[] ProcessDataReceived(byte[] data)
		{
			string debugData = BitConverter.ToString(data);
			debugData = debugData.Replace("-", " ");

			List<byte> packet = new List<byte>();
			bool hasStarted = false;
			foreach(byte b in data)
			{
				if(b == START_FLAG)
				{
					// Bytes buffered before a new START_FLAG never received a STOP_FLAG, so they
					// are reported as an error and discarded.
					if(packet.Count > 0)
					{
						Logger.Debug("Data Error: " + debugData);
						Logger.Debug("COM Port Data", "IN !! " + debugData);
						OnDataErrorOccurred(packet.ToArray());
						packet.Clear();
					}

					hasStarted = true;

					packet.Add(b);
				}
				else if(b == STOP_FLAG)
				{
					byte[] raw_packet = packet.ToArray();
					if (!hasStarted)
					{
						Logger.Debug("Data Error: " + debugData);
						Logger.Debug("COM Port Data", "IN !! " + debugData);
						OnDataErrorOccurred(raw_packet);
					}
					else
					{
						Logger.Debug("COM Port Data", "IN " + debugData);
						raw_packet = raw_packet.Crop(1);
						ProcessPacket(raw_packet);
					}

					// OnByteDataReceived gets the frame bytes for good and bad frames alike, after
					// the error or decode handling.
					OnByteDataReceived(raw_packet);
					packet.Clear();
				}
				else
				{
					packet.Add(b);
				}
			}

			return packet.ToArray();
		}

		/// <summary>
		/// Handles one frame's bytes. The last two bytes are the radio's sequence number. If the
		/// first remaining byte is a defined ResponseCode, the frame is a reply whose new last two
		/// bytes give the sequence number of the command it answers. Other frames are decoded into
		/// a KenwoodRxPacket, stamped with the radio's sequence number, and passed to
		/// OnDataReceived. A subscriber's exception there is logged, so the rest of the chunk is
		/// still processed.
		/// </summary>
		private void ProcessPacket(byte[] data)
		{
            int rx_seq_num = AttemptGetSeqValue(data);
            if (rx_seq_num == -1)
                return;

			// Keeps all but the two radio sequence digits already read; a reply ending in command
			// digits 07 and then radio digits 12 is left ending in 07.
			data = data.Crop(0, data.Length - 2);

			if(ResponseIsPresentInData(data))
			{
				int seqValue = AttemptGetSeqValue(data);

				if (seqValue == -1)
					return;

                ProcessCommandStatus(seqValue, rx_seq_num, data);
			}
			else
			{
				if (decoders.CanDecodeData(data))
				{
					KenwoodRxPacket packet = decoders.Decode(data);

					if (packet != null)
					{
                        packet.Radio_Seq = rx_seq_num;

						string display = "RECV: " + packet;

						Logger.Debug(display);
						Console.WriteLine(display);

						try
						{
							OnDataReceived(packet);
						}
						catch(Exception ex)
						{
							Logger.Error(ex.ToString());
						}
					}
					else
					{
						string debugData = BitConverter.ToString(data);
						debugData = debugData.Replace("-", " ");

						Logger.Debug("Parse Error: " + debugData);
						OnDataParseErrorOccurred(data);
					}
				}
				else
				{
					string debugData = BitConverter.ToString(data);
					debugData = debugData.Replace("-", " ");

					Logger.Debug("Parse Error: " + debugData);
					OnDataParseErrorOccurred(data);
				}
			}
		}

		/// <summary>
		/// Classifies a frame by its first byte alone: any value defined in ResponseCode marks it
		/// as a command reply.
		/// </summary>
		private bool ResponseIsPresentInData(byte[] data)
		{
			return Enum.IsDefined(typeof(ResponseCode), data[0]);
		}

		/// <summary>
		/// Reads the last two bytes as ASCII decimal digits, so bytes 0x34 0x32 give 42, and
		/// returns -1 for frames shorter than two bytes. When the digits don't parse, a parse error
		/// is raised and TryParse leaves 0 in sequence_value, so 0 is returned.
		/// </summary>
		private int AttemptGetSeqValue(byte[] data)
		{
			int sequence_value = -1;

			if (data.Length >= 2)
			{
				byte[] seq = new byte[] { data[data.Length - 2], data[data.Length - 1] };

				string seqString = Encoding.ASCII.GetString(seq);

				if (!Int32.TryParse(seqString, out sequence_value))
				{
					string debugData = BitConverter.ToString(data);
					debugData = debugData.Replace("-", " ");

					Logger.Debug("Parse Error: " + debugData);
					OnDataParseErrorOccurred(data);
				}
			}

			return sequence_value;
		}

		/// <summary>
		/// Decodes the reply code from the first byte and hands it to ProcessCommandResponse; a
		/// decoding exception or a lock timeout there is reported as a parse error with the frame
		/// bytes.
		/// </summary>
		private void ProcessCommandStatus(int seq, int rx_seq, byte[] data)
		{
			bool was_successful = true;
			try
			{
				ResponseCode response = (ResponseCode)KenwoodObjectDecoder.DecodeObject(data.Crop(0, 1), typeof(ResponseCode));
                // At this point data still ends with the answered command's two sequence digits,
                // so a Success frame longer than three bytes carries more than the code and its
                // sequence number. It is downgraded to Acknowledged, which ProcessCommandResponse
                // can treat as a reason to keep DoSend waiting.
                if ((response == ResponseCode.Success && data.Length > 3))    //Fix for Message Received event appearing to fail
                    response = ResponseCode.Acknowledged;

                was_successful = ProcessCommandResponse(response, seq, rx_seq);
			}
			catch (Exception)
			{
				was_successful = false;
			}

			if( !was_successful )
			{
				string debugData = BitConverter.ToString(data);
				debugData = debugData.Replace("-", " ");

				Logger.Debug("Parse Error: " + debugData);
				OnDataParseErrorOccurred(data);
			}
		}

		#endregion

        /// <summary>
        /// Sets up the encoders, decoders, sequence counter and blocker that DoSend and
        /// ProcessDataReceived rely on.
        /// </summary>
        public KenwoodConnection(IConnectionMedium connectionMedium)
            : base(connectionMedium)
        {
            InitializeSender();
            InitializeReceiver();
        }

        /// <summary>
        /// The version check runs after base.Open and uses the same connectionMedium; a radio not
        /// on protocol version 2 makes Open throw KenwoodConnectionException.
        /// </summary>
        public override void Open()
        {
            base.Open();
            VerifyVersion();
        }

        private void VerifyVersion()
        {
            var isNewVersion = false;

            using(var verifier = new KenwoodVersionVerifier( connectionMedium ))
            {
                isNewVersion = verifier.VerifyIsNewVersion();
            }

            if( !isNewVersion )
                throw new KenwoodConnectionException("The radio is not configured to use the correct protocol version. You must use Version 2.");
        }

		/// <summary>
		/// Only a disposing call drops the encoder and decoder lists; base cleanup runs in both
		/// cases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				DisposeSender();
				DisposeReceiver();
			}

			base.Dispose(disposing);
		}
    }
}
