/*
 * Builds DirectSound recorders for audio capture. The CreateRecorder overloads chain down to the
 * one taking device info, which fills in a 200 ms buffer and the Format from global audio
 * settings. Device lookup goes by name through WaveDeviceLookup and falls back to the server's
 * configured input device when no name is given.
 */
using System;
using PriroDex;
using System.Security.Cryptography;
using Shared.GlobalAudioSettings;
using System.Diagnostics;

namespace TurboVUi.Radio_Adapters
{
    /// <summary>
    /// Build an audio input class that uses direct sound
    /// </summary>
    public class DirectSoundAudioInput
    {
        public static PCMAudioFormat Format
        {
            get
            {
                // A new uncompressed PCM format is built on each read, so a later change to
                // AudioSettings reaches the next caller.
                PCMAudioFormat newFormat = new PCMAudioFormat((ushort)AudioSettings.SamplesPerSecond, (ushort)AudioSettings.BitsPerSample, AudioFormatCompression.None);

                return newFormat;
            }
        }

        public static TurboVUiRecorder CreateRecorder(SlimDX.DirectSound.DeviceInformation info, TimeSpan bufferLen, PCMAudioFormat format)
        {
            // Null device info, for example from a lookup that found nothing, surfaces here as
            // ArgumentNullException.
            if (info == null) throw new ArgumentNullException("info");

            TurboVUiRecorder recorder = new TurboVUiRecorder(format, bufferLen, false);

            recorder.DeviceId = info;

            FileLogLib.FileLog.Debug("* VOIP_Recorder Loaded");
            FileLogLib.FileLog.FlushAllFiles();

            return recorder;
        }

        public static TurboVUiRecorder CreateRecorder(SlimDX.DirectSound.DeviceInformation info)
        {
            return CreateRecorder(info, TimeSpan.FromMilliseconds(200), Format);
        }

        public static TurboVUiRecorder CreateRecorder(string deviceName)
        {
            return CreateRecorder(GetRecordingDevice(deviceName));
        }

        public static TurboVUiRecorder CreateRecorder()
        {
            return CreateRecorder(GetRecordingDevice());
        }

        public static SlimDX.DirectSound.DeviceInformation GetRecordingDevice()
        {
            // With no name given, CreateRecorderName picks one from the OS version. On older
            // versions it returns an empty string, which sends the lookup to the server setting.
            return GetRecordingDevice(CreateRecorderName());
        }

        public static SlimDX.DirectSound.DeviceInformation GetRecordingDevice(string recorderName)
        {
            SlimDX.DirectSound.DeviceInformation info = null;

            if (!string.IsNullOrEmpty(recorderName)) // If the recorder name is NOT null or empty
            {
                info = WaveDeviceLookup.GetInputDeviceInfo(recorderName).DirectSoundId;
            }
            else
            {
                info = WaveDeviceLookup.GetInputDeviceInfo(GlobalServerSettings.ServerSettings.InputAudioDevice).DirectSoundId;
            }

            return info;
        }

        public static string CreateRecorderName()
        {
            string useWinRecorder = "";

            if (Environment.OSVersion.Version.Major >= 6) //Win 7 / Win 8
            {
                useWinRecorder = "front";
            }

            return useWinRecorder;
        }
    }
}
