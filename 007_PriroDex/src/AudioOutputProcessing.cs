/*
 * Keeps one AudioStreamHolder per AudioID in an expiring dictionary and feeds it mono 16-bit
 * samples. The output stream for an id is built through the injected factory when that id's first
 * packet arrives. Each packet pushes the holder's expiry one second ahead; on expiry, a holder
 * with buffered audio is kept and an idle one is disposed. EndAudioStream lets a stream drain, and
 * stopped holders are reported through OnAudioStreamFinishedPlaying, with lock(this) guarding the
 * dictionary throughout.
 */
using System;
using TurboVUi;
using NAudio.Wave;
using Shared;

namespace PriroDex
{
    public class AudioOutputProcessing
    {
        public event Action<AudioID> OnAudioStreamFinishedPlaying;

        bool muted = false;
        public bool Muted
        {
            get
            {
                return muted;
            }
            // The flag is stored first so holders created later start with it, then it is pushed
            // to every existing holder.
            set
            {
                muted = value;
                lock(this)
                {
                    foreach (AudioStreamHolder holder in hash.GetValues())
                    {
                        holder.SetMute(muted);
                    }
                }
            }
        }

        public bool IsPlayingAnyAudio()
        {
            lock(this)
            {
                foreach (AudioStreamHolder holder in hash.GetValues())
                {
                    if(holder.HasDataToPlay())
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// When set, a new id disposes every existing holder first, so at most one stream plays.
        /// </summary>
        public bool AllowOnlyOneStream { get; set; }

        public AudioOutputProcessing(IAudioOutputStreamFactory audioOutputStreamFactory)
        {
            if (audioOutputStreamFactory == null) throw new ArgumentNullException("audioOutputStreamFactory");
            this.audioOutputStreamFactory = audioOutputStreamFactory;
            AllowOnlyOneStream = false;

            hash = new ExpirableDictionary<AudioID, AudioStreamHolder>(maintenanceInterval);
            hash.OnItemExpired += new OnItemExpireDel<AudioID, AudioStreamHolder>(hash_OnItemExpired);
            // The event is static, so this handler hears stops from holders of every
            // AudioOutputProcessing instance.
            AudioStreamHolder.OnAudioStopped += DSAudioHolder_OnAudioStopped;
        }

        /// <summary>
        /// Clearing removeItem asks the dictionary to keep a holder that still has buffered audio,
        /// so a stream's tail is not cut off.
        /// </summary>
        void hash_OnItemExpired(AudioID key, AudioStreamHolder holder, ref bool removeItem)
        {
            if (holder.HasDataToPlay())
            {
                //item has data to play, keep it playing
                removeItem = false;  //delay removing the item until its done
                return;  
            }
            //item does not have data to play, it is expired, stop it and remove it
            holder.Dispose(); 
        }

        public void Clear()
        {
            lock (this)
            {
                AudioStreamHolder[] values = hash.GetValues();
                hash.Clear();
                foreach (var holder in values)
                {
                    holder.Dispose();
                }
            }
        }

        readonly TimeSpan playerExpiration = TimeSpan.FromSeconds(1);
        readonly TimeSpan maintenanceInterval = TimeSpan.FromSeconds(5);
        IAudioOutputStreamFactory audioOutputStreamFactory = null;
        ExpirableDictionary<AudioID, AudioStreamHolder> hash = null;

        /// <summary>
        /// The samples are copied into bytes as they are, so 160 samples become 320 bytes. If no
        /// holder can be created, the packet is dropped.
        /// </summary>
        public void AddAudioData(AudioID aid, short[] mono16BitData, int packetNum, object createNewStreamState, float leftVol, float rightVol)
        {
            AudioStreamHolder player = GetOrCreateAudioHolder(aid, createNewStreamState);
            if (player != null)
            {
                lock (this)
                {
                    hash.ResetItemLifeSpan(aid, playerExpiration);
                }
                player.SetLeftRightVolume(leftVol, rightVol);
                byte[] arr = new byte[mono16BitData.Length * 2];
                Buffer.BlockCopy(mono16BitData, 0, arr, 0, arr.Length);
                player.WriteData(arr);
            }
        }

        /// <summary>
        /// Lookup and creation share one lock so two packets for a new id cannot build two streams.
        /// Because lock is re-entrant, calling Clear inside it does not deadlock. A factory or
        /// constructor exception leaves holder null and is not rethrown.
        /// </summary>
        AudioStreamHolder GetOrCreateAudioHolder(AudioID aid, object createNewStreamState)
        {
            AudioStreamHolder holder;
            lock (this)
            {
                holder = GetHolder(aid);
                if (holder == null)
                {
                    if (AllowOnlyOneStream)
                    {
                        Clear();
                    }
                    try
                    {
                        IAudioOutputStream newPlayer = audioOutputStreamFactory.Create(createNewStreamState);
                        holder = new AudioStreamHolder(aid, newPlayer, Muted);
                        hash.AddItem(aid, holder, playerExpiration);
                    }
                    catch (Exception)
                    {

                    }
                }
                return holder;
            }
        }

        /// <summary>
        /// A disposed holder counts as absent, so the next packet for that id builds a fresh
        /// stream.
        /// </summary>
        AudioStreamHolder GetHolder(AudioID aid)
        {
            AudioStreamHolder d;
            lock (this)
            {
                if (hash.ContainsKey(aid))
                {
                    d = hash.GetValue(aid);
                    if (d != null && !d.IsDisposed())
                    {
                        return d;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Lets queued audio finish rather than cutting it off, and returns true even for an
        /// unknown id.
        /// </summary>
        public bool EndAudioStream(AudioID aid)
        {
            lock (this)
            {
                if (hash.ContainsKey(aid))
                {
                    var stream = hash.GetValue(aid);
                    stream.EndAudioWhenFinished();
                }
                return true;
            }
            //if we do not have the stream, we cannot end it, but we also cannot stop playback.
        }

        /// <summary>
        /// The holder has already disposed itself by the time this runs.
        /// </summary>
        void DSAudioHolder_OnAudioStopped(AudioStreamHolder holder)
        {
            if (OnAudioStreamFinishedPlaying != null)
            {
                OnAudioStreamFinishedPlaying(holder.AudioId);
            }
        }
    }
}
