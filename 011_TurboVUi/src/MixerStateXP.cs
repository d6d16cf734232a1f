/*
 * Saves and restores per-line mixer settings through the WaveLib AudioMixer wrapper, using one
 * shared Mixers object. GetMixerState walks every device index, first the playback mixer and then
 * the recording mixer, and emits one eight-field record per readable control. SetMixerState takes
 * such a record as strings and finds the line again by device, mixer type and name. It then
 * applies mute, selection and the control value. Both paths assign the shared Playback or
 * Recording DeviceId before reading UserLines, so that property keeps the last device touched.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WaveLib.AudioMixer;

namespace TurboVUi
{
    public class MixerStateXP : IMixerState
    {
        private Mixers mixers = new Mixers();

        public void SetMixerState(string[] parms)
        {
             // Records with any other field count are ignored without error; a parse failure in
             // the fields below throws to the caller.
             if (parms.Length == 8)
             {
                Int32 mixerId = Convert.ToInt32(parms[0]);
                UInt32 type = Convert.ToUInt32(parms[1]); // MixerType
                string lineName = parms[2];
                bool getmute = Convert.ToBoolean(parms[3]);
                bool getsel = Convert.ToBoolean(parms[4]);
                string ctrlName = parms[5];
                UInt32 getctrltype = Convert.ToUInt32(parms[6]);

                MixerLine ln = GetLine(mixers, mixerId, (MixerType)type, lineName);
				if (ln != null) 
				{
					// Mute and Selected are applied to the line even when the named control is not
					// found afterwards.
					ln.Mute = getmute;
					ln.Selected = getsel;
				
					// Resolves the line a second time by the same keys, then searches its controls
					// by name.
					MixerControl ctl = GetMixerControl(mixers, mixerId, (MixerType)type, lineName, ctrlName);
					if (ctl != null) 
					{
						if (getctrltype == (uint)MixerControl.ControlType.Boolean) 
						{
							bool ctrlvalue = Convert.ToBoolean(parms[7]);
							// Each value is written only when it differs from the current one.
							if (ctl.ValueAsBoolean != ctrlvalue) ctl.ValueAsBoolean = ctrlvalue;
						} 
						else if (getctrltype == (uint)MixerControl.ControlType.Unsigned) 
						{
							// The value is parsed as unsigned and then cast unchecked to int, so
							// 4294967295 becomes -1; a negative string makes Convert.ToUInt32
							// throw.
							int ctrlvalue = (int)Convert.ToUInt32(parms[7]);
							if (ctl.ValueAsUnsigned != ctrlvalue) ctl.ValueAsUnsigned = ctrlvalue;
						}
						else if (getctrltype == (uint)MixerControl.ControlType.Signed) 
						{
							int ctrlvalue = Convert.ToInt32(parms[7]);
							if (ctl.ValueAsSigned != ctrlvalue) ctl.ValueAsSigned = ctrlvalue;
						}
					}
				}
            }
        }

		/// <summary>
		/// Each record holds device index, mixer type, line name, mute, selected, control name,
		/// control type and value, matching the eight fields SetMixerState reads.
		/// </summary>
		public List<object[]> GetMixerState()
		{
			List<object[]> ret = new List<object[]>();
			
			for (int i=0; i < mixers.Devices.Count; i++)
			{
				// type 0 reads the playback mixer and type 1 the recording mixer, both for the
				// same device index.
				for (int type=0; type <= 1; type++)
				{
					MixerLines lines = null;
					MixerType mType;

					if (type == 1)
					{
						mixers.Recording.DeviceId = i;
						lines = mixers.Recording.UserLines;
						mType = WaveLib.AudioMixer.MixerType.Recording;
					}
					else
					{
						mixers.Playback.DeviceId = i;
						lines = mixers.Playback.UserLines;
						mType = WaveLib.AudioMixer.MixerType.Playback;
					}

					foreach (MixerLine ln in lines)
					{
						foreach (MixerControl c in ln.Controls)
						{
							int ct_Type = 0;
							int ct_Value = 0;
							GetControlValue(c, ref ct_Type, ref ct_Value);
							
							// ct_Type stays 0 only when all three value accessors threw, so those
							// controls are left out of the snapshot.
							if (ct_Type != 0)
							{
								List<object> vals = new List<object>();

								vals.Add(i);
								vals.Add(mType);
								vals.Add(ln.Name);
								vals.Add(ln.Mute);
								vals.Add(ln.Selected);
								vals.Add(c.Name);
								vals.Add(ct_Type);
								vals.Add(ct_Value);

								ret.Add(vals.ToArray());
							}
						}
					}
				}
			}

			return ret;
		}
        

		MixerControl GetMixerControl(Mixers mixers, int deviceId, MixerType mtype, string lineName, string ctrlName)
		{
			MixerLine line = GetLine(mixers, deviceId, mtype, lineName);
			if (line != null)
			{
				foreach (MixerControl c in line.Controls)
				{
					if (c.Name.ToLower() == ctrlName.ToLower())
					{
						return c;
					}
				}
			}

			return null;
		}


        MixerLine GetLine(Mixers mixers, int deviceId, MixerType mtype, string name)
        {
            try
            {
                MixerLines lines = null;

                if (mtype == MixerType.Recording)
                {
                    mixers.Recording.DeviceId = deviceId;
                    lines = mixers.Recording.UserLines;
                }
                else
                {
                    mixers.Playback.DeviceId = deviceId;
                    lines = mixers.Playback.UserLines;
                }

                foreach (MixerLine ln in lines)
                {
                    // Names are matched case-insensitively, and the first matching line wins.
                    if (ln.Name.ToUpper() == name.ToUpper())
                    {
                        return ln;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while selecting the device or scanning its lines is logged here
                // and turned into a null result.
                FileLogLib.FileLog.Error(ex.ToString() + "\n" + ex.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// Probes the control by trying the signed, unsigned and boolean accessors in that order
        /// and catching each failure. The first accessor that succeeds sets both outputs, and a
        /// boolean is stored as 1 or 0. If all three throw, both outputs keep their incoming
        /// values.
        /// </summary>
        void GetControlValue(MixerControl ctrl, ref int ctrltype, ref int ctrlvalue)
        {
            try
            {
                ctrlvalue = ctrl.ValueAsSigned;
                ctrltype = (int)MixerControl.ControlType.Signed;
                return;
            }
            catch (Exception)
            {
            }

            try
            {
                ctrlvalue = ctrl.ValueAsUnsigned;
                ctrltype = (int)MixerControl.ControlType.Unsigned;
                return;
            }
            catch (Exception)
            {
            }

            try
            {
                ctrlvalue = Convert.ToInt32(ctrl.ValueAsBoolean);
                ctrltype = (int)MixerControl.ControlType.Boolean;
                return;
            }
            catch (Exception)
            {
            }
        }

    }

}
