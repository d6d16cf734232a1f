// Stand-in for SlimDX's DirectSound types and the DirectSound wrapper (SlimDirectSoundAudio),
// which are Windows-only and not to be had: a null sound device. Playback consumes its queue
// in real time at the format's byte rate; recording delivers one buffer per buffer period. When
// $TURBOVUI_AUDIO_DIR is set, each player writes what it plays to playback-N.wav there, and
// recorders read capture.wav from there (same format as the recorder; silence after its end).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SlimDX.DirectSound;
using SlimDX.Multimedia;

namespace SlimDX.Multimedia
{
    public enum WaveFormatTag
    {
        Pcm = 1,
    }

    public class WaveFormat
    {
        public WaveFormatTag FormatTag { get; set; }
        public int SamplesPerSecond { get; set; }
        public short BitsPerSample { get; set; }
        public short Channels { get; set; }
        public short BlockAlignment { get; set; }
        public int AverageBytesPerSecond { get; set; }
    }
}

namespace SlimDX.DirectSound
{
    public class DeviceInformation
    {
        public string Description { get; set; }
        public Guid DriverGuid { get; set; }
        public string ModuleName { get; set; }

        public DeviceInformation()
        {
            Description = "";
            ModuleName = "";
        }
    }

    public class DeviceCollection : IEnumerable<DeviceInformation>
    {
        readonly List<DeviceInformation> devices = new List<DeviceInformation>();

        internal DeviceCollection(params DeviceInformation[] devices)
        {
            this.devices.AddRange(devices);
        }

        public IEnumerator<DeviceInformation> GetEnumerator() { return devices.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public static class DirectSound
    {
        /// <summary>
        /// The one device here: the null device.
        /// </summary>
        public static DeviceCollection GetDevices()
        {
            // Every call returns the same single fixed null device; SlimDX's
            // DirectSound.GetDevices enumerates the DirectSound output devices installed on the
            // machine.
            return new DeviceCollection(new DeviceInformation { Description = "Null Audio Device", ModuleName = "null" });
        }
    }

    public static class DirectSoundCapture
    {
        public static DeviceCollection GetDevices()
        {
            // Returns the same fixed null device as the output list; SlimDX's
            // DirectSoundCapture.GetDevices enumerates the machine's capture devices.
            return DirectSound.GetDevices();
        }
    }
}

namespace SlimDirectSoundAudio
{
    /// <summary>
    /// Drives the devices: calls each registered tick every few milliseconds.
    /// </summary>
    public interface INotificationManager
    {
        void Add(Action tick);
        void Remove(Action tick);
    }

    public abstract class TickingNotificationManager : INotificationManager
    {
        protected const int PeriodMs = 10;
        readonly List<Action> ticks = new List<Action>();

        public void Add(Action tick)
        {
            lock (ticks)
                ticks.Add(tick);
        }

        public void Remove(Action tick)
        {
            lock (ticks)
                ticks.Remove(tick);
        }

        protected void RunTicks()
        {
            Action[] current;
            lock (ticks)
                current = ticks.ToArray();
            foreach (var tick in current)
                tick();
        }
    }

    /// <summary>
    /// Ticks on the thread pool.
    /// </summary>
    public class ThreadPoolNotificationManager : TickingNotificationManager
    {
        public static readonly ThreadPoolNotificationManager Instance = new ThreadPoolNotificationManager();
        readonly Timer timer;

        ThreadPoolNotificationManager()
        {
            timer = new Timer(state => RunTicks(), null, PeriodMs, PeriodMs);
        }
    }

    /// <summary>
    /// Ticks on a thread of its own.
    /// </summary>
    public class DedicatedThreadNotificationManager : TickingNotificationManager
    {
        public DedicatedThreadNotificationManager()
        {
            var thread = new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(PeriodMs);
                    RunTicks();
                }
            });
            thread.IsBackground = true;
            thread.Name = "DedicatedThreadNotificationManager";
            thread.Start();
        }
    }

    public delegate void PlayerStopped(DSPlayer player);
    public delegate void OnRecordDataDel(byte[] data);

    public abstract class DSPlayer : IDisposable
    {
        public abstract void Dispose();

        internal static void CheckFormat(WaveFormat format)
        {
            if (format.FormatTag != WaveFormatTag.Pcm || (format.BitsPerSample != 8 && format.BitsPerSample != 16)
                || format.Channels < 1 || format.Channels > 2 || format.SamplesPerSecond <= 0
                || format.BlockAlignment != format.BitsPerSample / 8 * format.Channels
                || format.AverageBytesPerSecond != format.BlockAlignment * format.SamplesPerSecond)
                throw new ArgumentException("Unsupported wave format");
        }

        internal static string AudioDir
        {
            get { return Environment.GetEnvironmentVariable("TURBOVUI_AUDIO_DIR"); }
        }
    }

    public class DSStreamPlayer : DSPlayer
    {
        static int playerCount;

        public event PlayerStopped OnPlayerStopped;

        readonly WaveFormat format;
        readonly INotificationManager notificationManager;
        readonly Queue<byte[]> queue = new Queue<byte[]>();
        readonly NAudio.Wave.WaveFileWriter file;
        int headOffset, queued;
        double budget;
        DateTime lastTick;
        float leftVolume = 1, rightVolume = 1;
        bool stopWhenEmpty, stopped;

        public DSStreamPlayer(DeviceInformation device, WaveFormat format, int bufferCount, TimeSpan bufferLength, INotificationManager notificationManager)
        {
            CheckFormat(format);
            this.format = format;
            this.notificationManager = notificationManager;
            if (!string.IsNullOrEmpty(AudioDir))
            {
                string path = Path.Combine(AudioDir, "playback-" + Interlocked.Increment(ref playerCount) + ".wav");
                file = new NAudio.Wave.WaveFileWriter(path, new NAudio.Wave.WaveFormat(format.SamplesPerSecond, format.BitsPerSample, format.Channels));
            }
        }

        public void Start()
        {
            lock (queue)
                lastTick = DateTime.UtcNow;
            notificationManager.Add(Tick);
        }

        public void Write(byte[] data)
        {
            lock (queue)
            {
                queue.Enqueue((byte[])data.Clone());
                queued += data.Length;
            }
        }

        public bool HasDataToPlay()
        {
            lock (queue)
                return queued > 0;
        }

        public void StopWhenEmpty()
        {
            lock (queue)
                stopWhenEmpty = true;
        }

        public void SetLeftRightVolume(float left, float right)
        {
            lock (queue)
            {
                leftVolume = left;
                rightVolume = right;
            }
        }

        void Tick()
        {
            bool raiseStopped = false;
            lock (queue)
            {
                if (stopped)
                    return;
                DateTime now = DateTime.UtcNow;
                // An empty queue plays silence: time without data is not made up later.
                budget = queued > 0 ? budget + (now - lastTick).TotalSeconds * format.AverageBytesPerSecond : 0;
                lastTick = now;
                int n = Math.Min(queued, (int)budget);
                n -= n % format.BlockAlignment;
                if (n > 0)
                {
                    Play(Dequeue(n));
                    budget -= n;
                }
                if (stopWhenEmpty && queued == 0)
                {
                    stopped = raiseStopped = true;
                    notificationManager.Remove(Tick);
                }
            }
            if (raiseStopped && OnPlayerStopped != null)
                OnPlayerStopped(this);
        }

        byte[] Dequeue(int count)
        {
            var result = new byte[count];
            int done = 0;
            while (done < count)
            {
                byte[] head = queue.Peek();
                int n = Math.Min(head.Length - headOffset, count - done);
                Buffer.BlockCopy(head, headOffset, result, done, n);
                done += n;
                headOffset += n;
                if (headOffset == head.Length)
                {
                    queue.Dequeue();
                    headOffset = 0;
                }
            }
            queued -= count;
            return result;
        }

        void Play(byte[] data)
        {
            if (file == null)
                return;
            if (format.BitsPerSample == 16 && (leftVolume != 1 || rightVolume != 1))
            {
                for (int i = 0; i + 1 < data.Length; i += 2)
                {
                    float volume = format.Channels == 1 ? (leftVolume + rightVolume) / 2 : (i / 2 % 2 == 0 ? leftVolume : rightVolume);
                    short s = (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, BitConverter.ToInt16(data, i) * volume));
                    data[i] = (byte)s;
                    data[i + 1] = (byte)(s >> 8);
                }
            }
            file.Write(data, 0, data.Length);
        }

        public override void Dispose()
        {
            notificationManager.Remove(Tick);
            lock (queue)
            {
                stopped = true;
                if (file != null)
                    file.Dispose();
            }
        }
    }

    public class DSRecorder : IDisposable
    {
        public event OnRecordDataDel OnRecordData;

        readonly INotificationManager notificationManager;
        readonly TimeSpan bufferLength;
        readonly int bufferBytes;
        readonly NAudio.Wave.WaveFileReader capture;
        DateTime nextBuffer;
        bool running;

        public static DeviceCollection GetDevices()
        {
            return DirectSoundCapture.GetDevices();
        }

        public DSRecorder(DeviceInformation device, WaveFormat format, int bufferCount, TimeSpan bufferLength, INotificationManager notificationManager)
        {
            DSPlayer.CheckFormat(format);
            this.notificationManager = notificationManager;
            this.bufferLength = bufferLength;
            bufferBytes = (int)(format.AverageBytesPerSecond * bufferLength.TotalSeconds);
            bufferBytes -= bufferBytes % format.BlockAlignment;
            string path = string.IsNullOrEmpty(DSPlayer.AudioDir) ? null : Path.Combine(DSPlayer.AudioDir, "capture.wav");
            if (path != null && File.Exists(path))
            {
                capture = new NAudio.Wave.WaveFileReader(path);
                var f = capture.WaveFormat;
                if (f.Encoding != NAudio.Wave.WaveFormatEncoding.Pcm || f.SampleRate != format.SamplesPerSecond
                    || f.BitsPerSample != format.BitsPerSample || f.Channels != format.Channels)
                {
                    capture.Dispose();
                    throw new ArgumentException("capture.wav is " + f + ", the recorder records " + format.SamplesPerSecond + " Hz " + format.BitsPerSample + " bit");
                }
            }
        }

        public void Start()
        {
            lock (this)
            {
                running = true;
                nextBuffer = DateTime.UtcNow + bufferLength;
            }
            notificationManager.Add(Tick);
        }

        void Tick()
        {
            byte[] data;
            lock (this)
            {
                if (!running || DateTime.UtcNow < nextBuffer)
                    return;
                nextBuffer += bufferLength;
                data = new byte[bufferBytes];
                if (capture != null)
                    capture.Read(data, 0, data.Length);
            }
            if (OnRecordData != null)
                OnRecordData(data);
        }

        public void Dispose()
        {
            notificationManager.Remove(Tick);
            lock (this)
            {
                running = false;
                if (capture != null)
                    capture.Dispose();
            }
        }
    }
}
