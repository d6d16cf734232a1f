/*
 * Snapshots and restores Windows audio settings as flat object records whose first field is a
 * Win7MixerState tag. GetMixerState emits three groups in order. The first has one record per
 * active or unplugged endpoint, with master level, mute and four channel slots. The second has one
 * record per control on every legacy mixer destination and source line. The third has one record
 * per part control state from AudioTopology. SetMixerState takes the same fields as strings,
 * dispatches on the tag and writes to the matching endpoint, mixer control or part; the device
 * enumerator is the only state kept between calls.
 */
using System;
using System.Collections.Generic;
using NAudio.CoreAudioApi;
using NAudio.Mixer;
namespace TurboVUi
{
    public class MixerState7 : IMixerState
    {
        /// <summary>
        /// Shared by GetMixerState and SetMixerState; when restoring, endpoints are found by ID
        /// through it.
        /// </summary>
        private MMDeviceEnumerator devEnum = new MMDeviceEnumerator();
        public List<object[]> GetMixerState()
        {
            List<object[]> vals = new List<object[]>();
            // Unplugged endpoints are enumerated along with active ones, so a device that is
            // disconnected at snapshot time can still be recorded.
            foreach (MMDevice dev in devEnum.EnumerateAudioEndPoints(DataFlow.All, DeviceState.Active | DeviceState.Unplugged))
            {
                // Any failure while reading an endpoint drops that endpoint's record, and the loop
                // goes on with the next device.
                try
                {
                    AudioEndpointVolume ctrl = dev.AudioEndpointVolume;
                    List<object> o = new List<object>();
                    o.Add(Win7MixerState.AudioEndpointVolume);
                    o.Add(dev.DeviceFriendlyName);
                    o.Add(dev.ID);
                    o.Add(ctrl.MasterVolumeLevelScalar);
                    o.Add(ctrl.Mute);
                    // There are always four channel slots, so every endpoint record has exactly
                    // nine fields. A stereo device yields [L, R, -1, -1], and SetMixerState skips
                    // the -1 markers again.
                    for (int i = 0; i < 4; i++)
                    {
                        if (i < ctrl.Channels.Count)
                        {
                            o.Add(ctrl.Channels[i].VolumeLevelScalar);
                        }
                        else
                        {
                            o.Add(-1);
                        }
                    }
                    vals.Add(o.ToArray());
                }
                catch
                {

                }
            }
            // Mixer records are keyed by names, not handles. Destination records hold the mixer,
            // line and control names. Source records add the source line name before the control
            // name, in the order SetMixerState reads the parts.
            foreach (var mixer in Mixer.Mixers)
            {
                foreach(MixerLine dstLine in mixer.Destinations) 
                {
            		foreach (MixerControl ctrl in dstLine.Controls)
	                {
                        var mixerControl = ctrl;
                        List<object> o = new List<object>();
                        o.Add(Win7MixerState.DstCtrl);
                        o.Add(mixer.Name);
                        o.Add(dstLine.Name);
                        o.Add(mixerControl.Name);
                        // GetControlVal yields null for controls that are not boolean, signed or
                        // unsigned, so records for those controls still appear, with a null value.
                        o.Add(GetControlVal(mixerControl));
                        vals.Add(o.ToArray());
	                }
                    
                    foreach(MixerLine srcLine in dstLine.Sources)
                    {
                        foreach (MixerControl ctrl in srcLine.Controls)
	                    {
                            var mixerControl = ctrl;
                            List<object> o = new List<object>();
                            o.Add(Win7MixerState.SrcCtrl);
                            o.Add(mixer.Name);
                            o.Add(dstLine.Name);
                            o.Add(srcLine.Name);
                            o.Add(mixerControl.Name);
                            o.Add(GetControlVal(mixerControl));
                            vals.Add(o.ToArray());
	                    }
                    }
                }
            }

            //partcontrol
            AudioTopology topo = new AudioTopology();
            Part[] parts = topo.GetAllAudioParts("", DataFlow.All, DeviceState.All);
            PartControlState[] partsStates = topo.GetPartControlStates(parts);
            for (int i = 0; i < partsStates.Length; i++)
            {
                var partState = partsStates[i];
                List<object> o = new List<object>();
                o.Add(Win7MixerState.PartControl);
                o.Add(partState.DeviceId);
                o.Add(partState.PartLocalId);
                o.Add(partState.ControlInterfaceId);
                // Parameters are spliced in after the four fixed fields, so part records have no
                // fixed length. SetMixerState gathers everything from index 4 onward back into the
                // parameter list.
                o.AddRange(partState.Parameters);
                vals.Add(o.ToArray());
            }
            return vals;
        }

        public void SetMixerState(string[] parts)
        {
            // parts[0] must be a Win7MixerState member name or numeric value, because Enum.Parse
            // throws on anything else; a parsed value matching none of the four branches below
            // changes nothing.
            Win7MixerState mixerStateOp = (Win7MixerState)Enum.Parse(typeof(Win7MixerState), parts[0]);
            if (mixerStateOp == Win7MixerState.AudioEndpointVolume)
            {
                string devType = parts[1];
                // The endpoint lookup uses only parts[2], the device ID that GetMixerState wrote.
                string devId = parts[2];
                float masterVol = float.Parse(parts[3]);
                bool mute = bool.Parse(parts[4]);
                MMDevice dev = devEnum.GetDevice(devId);
                AudioEndpointVolume ctrl = dev.AudioEndpointVolume;
                ctrl.MasterVolumeLevelScalar = masterVol;
                ctrl.Mute = mute;

                //channels
                for (int i = 0; i < 4; i++)
                {
                    float chVol = float.Parse(parts[i + 5]);
                    if (chVol != -1f && i < ctrl.Channels.Count)
                    {
                        ctrl.Channels[i].VolumeLevelScalar = chVol;
                    }
                }

            }
            else if (mixerStateOp == Win7MixerState.DstCtrl)
            {
                string mixerName = parts[1];
                string linePart = parts[2];
                string ctrlName = parts[3];
                string ctrlVal = parts[4];

                // Passing null as the source name selects the controls on the destination line
                // itself.
                MixerControl ctrl = FindControl(mixerName, linePart, ctrlName, null);
                if (ctrl != null)
                {
                    SetControlVal(ctrl, ctrlVal);
                }
            }
            else if (mixerStateOp == Win7MixerState.SrcCtrl)
            {
                string mixerName = parts[1];
                string dstName = parts[2];

                string srcName = parts[3];
                string ctrlName = parts[4];
                string ctrlVal = parts[5];

                // The argument order differs from the parts order: the source name goes last, so
                // FindControl can treat null as destination-only.
                MixerControl ctrl = FindControl(mixerName, dstName, ctrlName, srcName);
                if (ctrl != null)
                {
                    SetControlVal(ctrl, ctrlVal);
                }
            }
            else if (mixerStateOp == Win7MixerState.PartControl)
            {
                string devId = parts[1];
                uint localId = uint.Parse(parts[2]);
                string controlId = parts[3];
                List<object> parameters = new List<object>();
                // Parameters are passed on as strings, whatever types GetPartControlStates
                // reported them as.
                for (int i = 4; i < parts.Length; i++)
                {
                    parameters.Add(parts[i]);
                }
                PartControlState state = new PartControlState(devId, localId, controlId, parameters.ToArray());
                AudioTopology topo = new AudioTopology();
                topo.SetPartControlState(state);
            }
        }

        /// <summary>
        /// Compares mixer, destination and source names case-insensitively. The first destination
        /// or source line whose name matches ends the search with that line's result, even when it
        /// has no control of that name, so later lines with the same name are not tried.
        /// </summary>
        MixerControl FindControl(string mixerName, string dstName, string ctrlName, string srcName)
        {
            foreach (var mixer in Mixer.Mixers)
            {
                if (mixer.Name.ToLower() == mixerName.ToLower())
                {
                    foreach (MixerLine dstLine in mixer.Destinations)
                    {
                        if (dstLine.Name.ToLower() == dstName.ToLower())
                        {
                            if (srcName == null)
                            {
                                return FindControl(dstLine, ctrlName);
                            }
                            else
                            {
                                foreach (MixerLine srcLine in dstLine.Sources)
                                {
                                    if (srcLine.Name.ToLower() == srcName.ToLower())
                                    {
                                        return FindControl(srcLine, ctrlName);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first control on the line whose name matches case-insensitively, or null.
        /// </summary>
        MixerControl FindControl(MixerLine line, string ctrlName)
        {
            foreach (MixerControl ctrl in line.Controls)
            {
                if (ctrl.Name.ToLower() == ctrlName.ToLower())
                {
                    return ctrl;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the typed Value of the three supported NAudio control kinds; any other kind gives
        /// null.
        /// </summary>
        object GetControlVal(MixerControl ctrl)
        {
            object ctrlVal = null;
            if (ctrl is BooleanMixerControl)
            {
                ctrlVal = ((BooleanMixerControl)(ctrl)).Value;
            }
            else if (ctrl is SignedMixerControl)
            {
                ctrlVal = ((SignedMixerControl)(ctrl)).Value;
            }
            else if (ctrl is UnsignedMixerControl)
            {
                ctrlVal = ((UnsignedMixerControl)(ctrl)).Value;
            }
            return ctrlVal;
        }

        /// <summary>
        /// Parses val with the parser that fits the control kind, so bool.Parse, int.Parse or
        /// uint.Parse throws on a string that does not fit; other kinds are left untouched.
        /// </summary>
        void SetControlVal(MixerControl ctrl, string val)
        {
            if (ctrl is BooleanMixerControl)
            {
                ((BooleanMixerControl)(ctrl)).Value = bool.Parse(val);
            }
            else if (ctrl is SignedMixerControl)
            {
                ((SignedMixerControl)(ctrl)).Value = int.Parse(val);
            }
            else if (ctrl is UnsignedMixerControl)
            {
                ((UnsignedMixerControl)(ctrl)).Value = uint.Parse(val);
            }
        }
    }
}
