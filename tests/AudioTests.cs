/*
 * Exercises the audio path with sound devices that play into and record from WAV files in a
 * per-test temporary folder. The folder is named by the TURBOVUI_AUDIO_DIR variable, which is set
 * for each test instance and cleared on dispose. Tone builds a two-sine test signal, and Bytes and
 * Samples convert between 16-bit samples and raw bytes. Correlation scores how closely a played,
 * logged or recorded signal follows its input, so a test can pass on the waveform's shape where a
 * codec or DC removal changes the exact bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NAudio.Wave;
using PriroDex;
using TurboVUi;
using Xunit;

namespace Tests
{
    public class AudioTests : IDisposable
    {
        readonly string dir = Programs.NewTempDir();

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder and the
        /// variable is set before the test body runs.
        /// </summary>
        public AudioTests()
        {
            // The sound-device stand-in plays into and records from this folder.
            Environment.SetEnvironmentVariable("TURBOVUI_AUDIO_DIR", dir);
        }

        public void Dispose()
        {
            // Clears the variable so audio created after this test is not sent to this test's
            // folder.
            Environment.SetEnvironmentVariable("TURBOVUI_AUDIO_DIR", null);
        }

        /// <summary>
        /// Sums a 440 Hz sine of amplitude 5000 and a 1100 Hz sine of amplitude 2000 at 11,025
        /// samples per second, offset by dc. Peaks stay within ±7000 of dc, so a dc of 3000 still
        /// fits a short, with peaks of at most 10,000.
        /// </summary>
        internal static short[] Tone(int count, double dc)
        {
            return Enumerable.Range(0, count).Select(i => (short)(dc + 5000 * Math.Sin(2 * Math.PI * 440 * i / 11025) + 2000 * Math.Sin(2 * Math.PI * 1100 * i / 11025))).ToArray();
        }

        /// <summary>
        /// Copies the samples in the machine's byte order, which on little-endian hosts matches
        /// 16-bit PCM as WAV stores it. For example, 3 samples give 6 bytes.
        /// </summary>
        internal static byte[] Bytes(short[] samples)
        {
            var b = new byte[samples.Length * 2];
            Buffer.BlockCopy(samples, 0, b, 0, b.Length);
            return b;
        }

        /// <summary>
        /// Reverses Bytes. An odd trailing byte is dropped, so 7 bytes give 3 samples.
        /// </summary>
        internal static short[] Samples(byte[] bytes)
        {
            var s = new short[bytes.Length / 2];
            Buffer.BlockCopy(bytes, 0, s, 0, s.Length * 2);
            return s;
        }

        /// <summary>
        /// Pearson correlation of a and b about their means: 1 for the same shape at any offset or
        /// scale, and near 0 for unrelated signals. b must be at least as long as a. A constant
        /// input makes the denominator 0 and the result NaN, which fails every &gt; comparison.
        /// </summary>
        internal static double Correlation(short[] a, short[] b)
        {
            double ma = a.Average(x => (double)x), mb = b.Average(x => (double)x), ab = 0, aa = 0, bb = 0;
            for (int i = 0; i < a.Length; i++)
            {
                ab += (a[i] - ma) * (b[i] - mb);
                aa += (a[i] - ma) * (a[i] - ma);
                bb += (b[i] - mb) * (b[i] - mb);
            }
            return ab / Math.Sqrt(aa * bb);
        }

        /// <summary>
        /// 11,025 samples at 11,025 Hz are one second of sound. Finishing between 0.8 and 3 s shows
        /// the device paces playback in real time, and the WAV it writes must hold exactly the
        /// input samples.
        /// </summary>
        [Fact]
        public void OutputPlaysOneSecondInRealTimeThenReportsFinished()
        {
            Assert.True(WaveDeviceLookup.HasOutputDevice("Null Audio Device"));
            var output = new AudioOutputProcessing(new DirectSoundAudioOutputStreamFactory(11025, 16));
            var finished = new ManualResetEvent(false);
            var aid = new AudioID { SourceMAC = "out", SourceStreamId = 1 };
            output.OnAudioStreamFinishedPlaying += id => { if (aid.Equals(id)) finished.Set(); };
            short[] input = Tone(11025, 0);

            var started = DateTime.UtcNow;
            output.AddAudioData(aid, input, 0, WaveDeviceLookup.GetOutputDeviceInfo("Null Audio Device"), 1f, 1f);
            output.EndAudioStream(aid);
            // The queued second is still playing after the end is signalled, so IsPlayingAnyAudio
            // stays true until the finished event fires.
            Assert.True(output.IsPlayingAnyAudio());
            Assert.True(finished.WaitOne(5000), "not finished");
            Assert.InRange((DateTime.UtcNow - started).TotalSeconds, 0.8, 3);
            Assert.False(output.IsPlayingAnyAudio());

            // Single fails unless exactly one playback file was written.
            string played = Directory.GetFiles(dir, "playback-*.wav").Single();
            using (var reader = new WaveFileReader(played))
            {
                var bytes = new byte[reader.Length];
                reader.Read(bytes, 0, bytes.Length);
                Assert.Equal(input, Samples(bytes));
            }
        }

        [Fact]
        public void LoggedStreamIsGsmWavThatStreamsBackAsPcm()
        {
            var manager = new ZenroBexAudioManager(new AudioOutputProcessing(new EmptyAudioOutputStreamFactory()), true);
            manager.AudioLogPath = dir;
            var aid = new AudioID { SourceMAC = "log", SourceStreamId = 2 };
            // 320 × 35 = 11,200 samples, which is 35 GSM 6.10 blocks of 320 samples. Each block
            // takes 65 bytes in a GSM 6.10 WAV, hence the expected data length of 65 × 35 = 2,275
            // bytes.
            short[] input = Tone(320 * 35, 0);
            manager.BeginAudio(aid, new PCMAudioFormat(11025, 16, AudioFormatCompression.NONE), false, null, 0, 0, false);
            // Sends 1,000-sample packets numbered from 0. p runs from 0 to 11, and packet 11
            // carries only the last 200 samples.
            for (int p = 0; p * 1000 < input.Length; p++)
                manager.AddToPlaybackStream(aid, Bytes(input.Skip(p * 1000).Take(1000).ToArray()), p);
            Assert.True(manager.EndAudio(aid));

            // The log file is named by the AudioID's string form.
            string path = Path.Combine(dir, aid + ".wav");
            using (var reader = new WaveFileReader(path))
            {
                Assert.Equal(WaveFormatEncoding.Gsm610, reader.WaveFormat.Encoding);
                Assert.Equal(65 * 35, reader.Length);
            }

            var streamer = new VOIP_FileStreamer(new AudioID { SourceMAC = "play" }, path);
            var streamed = new MemoryStream();
            var done = new ManualResetEvent(false);
            streamer.OnFileStreamerNewData += (s, id, data, pNum, pos) => streamed.Write(data, 0, data.Length);
            // STOPPED marks the end of the file, so everything collected by then is the whole
            // decoded stream.
            streamer.OnFileStreamerStateChange += (s, id, state) => { if (state == FILESTREAMERSTATE.STOPPED) done.Set(); };
            streamer.StartStreaming();
            Assert.True(done.WaitOne(5000));

            short[] output = Samples(streamed.ToArray());
            // Decoding must give back exactly as many samples as were logged. The first 640
            // samples, two 320-sample blocks, are left out of the score.
            Assert.Equal(input.Length, output.Length);
            Assert.True(Correlation(input.Skip(640).ToArray(), output.Skip(640).ToArray()) > 0.95);
        }

        [Fact]
        public void RecorderDeliversCaptureFileInBuffersWithoutItsDcOffset()
        {
            // Two seconds of tone with a DC offset of 3000 become the file the recorder captures
            // from.
            short[] input = Tone(11025 * 2, 3000);
            using (var writer = new WaveFileWriter(Path.Combine(dir, "capture.wav"), new WaveFormat(11025, 16, 1)))
                writer.Write(Bytes(input), 0, input.Length * 2);

            // A 200 ms buffer at 11,025 Hz is 2,205 samples, or 4,410 bytes, which is the size
            // every delivered buffer must have.
            var recorder = new TurboVUiRecorder(new PCMAudioFormat(11025, 16, AudioFormatCompression.NONE), TimeSpan.FromMilliseconds(200), false);
            var buffers = new List<byte[]>();
            // The list is locked in the handler because delivery may come from another thread.
            recorder.OnRecordNewData += (s, id, data, pNum) => { lock (buffers) buffers.Add(data); };
            recorder.StartRecording(new AudioID());
            Assert.True(Net.WaitFor(() => buffers.Count >= 6, 4000));
            recorder.StopRecording();

            Assert.All(buffers, b => Assert.Equal(4410, b.Length));
            // Six buffers hold 13,230 samples. After skipping 6,000, the remaining 7,230 must
            // average within ±300 of zero, showing the 3000 offset was removed. They must also
            // correlate with the input at the same positions, showing the buffers arrive in order
            // from the file's start.
            short[] recorded = Samples(buffers.Take(6).SelectMany(b => b).ToArray());
            short[] settled = recorded.Skip(6000).ToArray();
            Assert.InRange(settled.Average(x => (double)x), -300, 300);
            Assert.True(Correlation(input.Skip(6000).Take(settled.Length).ToArray(), settled) > 0.95);
        }

        [Fact]
        public void UnsupportedFormatsAreRefused()
        {
            // 8,000 Hz and 8-bit output are refused when the factory is built. A 12-bit recorder
            // is refused only when recording starts.
            Assert.Throws<ArgumentOutOfRangeException>(() => new DirectSoundAudioOutputStreamFactory(8000, 16));
            Assert.Throws<ArgumentOutOfRangeException>(() => new DirectSoundAudioOutputStreamFactory(11025, 8));
            var recorder = new TurboVUiRecorder(new PCMAudioFormat(11025, 12, AudioFormatCompression.NONE), false);
            Assert.Throws<ArgumentException>(() => recorder.StartRecording(new AudioID()));
        }
    }
}
