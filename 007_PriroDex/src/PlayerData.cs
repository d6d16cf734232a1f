using NAudio.Wave;
using TurboVUi;
using System.Diagnostics;
using System.Collections.Generic;
using AudioCodecManager;

namespace PriroDex
{
    /// <summary>
    /// State for one incoming stream, keyed by AudioID in ZenroBexAudioManager and changed in place
    /// there and by OnSetAudioProperties handlers.
    /// </summary>
    public class PlayerData
    {
        public bool playAudio;
        public bool enabled;
        public WaveFileWriter audioFile;

        public int priority = 5;		//1-9 -> shorter numbers get heard first
        public Stopwatch lastSeenData = new Stopwatch();
        /// <summary>
        /// Starts at -1 so that packet number 0 passes the pNum &gt; lastDataPacket check.
        /// </summary>
        public int lastDataPacket = -1;
        public PCMAudioFormat audioFormat;
        public long totalBytes = 0;
        public float leftVol = 1.0f;
        public float rightVol = 1.0f;
        public DeviceInfo playDeviceId = new DeviceInfo();
        public object obj = null;

        public uint fromRadioId = 0;
        public uint pcCrossMuteId = 0;
        public bool isIntercom = false;
        public bool hasDuplicateFromRadioId = false;

        public ACMConvertStream PcmToGsmStream = null;

        public Dictionary<string, object> properties = new Dictionary<string, object>();
    }
} 
