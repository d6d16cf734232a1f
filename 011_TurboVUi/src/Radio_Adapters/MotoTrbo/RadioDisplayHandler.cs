/*
 * Keeps a snapshot of the radio's LCD built from XCMP broadcasts. Display broadcasts are stored
 * per region, and an overlay broadcast replaces every region. The snapshot is rebuilt only when
 * the region numbered after the model's line count, or the overlay, arrives. Template broadcasts,
 * and the idle template fetched on connect, replace the snapshot directly. Listeners get
 * OnDisplayUpdate and then read GetDisplay. Field state is guarded by lock(this).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TurboVUi;
using mototrbo_lib.Primitives;
using mototrbo_lib.XCMP;
using mototrbo_lib;
using System.Timers;

namespace TurboVUi.Radio_Adapters.MotoTrbo
{
    class RadioDisplayHandler
    {
        public event Action OnDisplayUpdate = () => { };
        
        /// <summary>
        /// When non-null, GetDisplayLines returns this line alone and ignores displayLines.
        /// </summary>
        XCMP_DisplayBrdcst overlayLine = null;
        /// <summary>
        /// Keyed by region, so a repeated broadcast for the same region replaces the earlier one.
        /// </summary>
        Dictionary<DISPLAY_REGION, XCMP_DisplayBrdcst> displayLines = new Dictionary<DISPLAY_REGION, XCMP_DisplayBrdcst>();
        RadioLCDDisplay currentDisplay = new RadioLCDDisplay(System.Drawing.Color.White, new RadioDisplayLine[0]);
        
        
        /// <summary>
        /// Subscribes to the controller's static events when constructed, so every instance
        /// receives every broadcast.
        /// </summary>
        public RadioDisplayHandler() 
        {
            Mototrbo_Controller.mototrbo.OnBroadcast += (mototrbo_OnBroadcast);
            Mototrbo_Controller.OnRadioConnect += (mototrbo_OnRadioConnect);
        }

        void mototrbo_OnRadioConnect()
        {
            // Clearing first keeps lines from a previous connection from mixing with the new
            // radio's display.
            Clear();

            Mototrbo_Controller.RefreshDisplay();
            XCMP_DisplayTemplateReply dt = Mototrbo_Controller.mototrbo.DisplayTemplateRequest(DisplayTemplateFunction.Normal, DisplayTemplateDisplayNum.Display1);
            var dtIdle = Mototrbo_Controller.mototrbo.DisplayTemplateRequest(DisplayTemplateFunction.Idle, DisplayTemplateDisplayNum.Display1);
            // The idle template is applied only when the reply carries a data field, and the
            // display is left empty otherwise.
            if (dtIdle.DataField != null)
            {
                UpdateDisplayFromTemplate(dtIdle.DataField);
            }
                        

        }

        public void Clear()
        {
            lock (this)
            {
                displayLines.Clear();
                overlayLine = null;
                currentDisplay = new RadioLCDDisplay(System.Drawing.Color.White, new RadioDisplayLine[0]);
            }
        }

        /// <summary>
        /// Unknown display models return 0, so GetDisplayLines yields no normal lines for them.
        /// </summary>
        int GetMaxDisplayLines()
        {
            var model = Mototrbo_Controller.mototrbo.DeviceDescriptor.DeviceDisplay;
            switch (model)
            {
                case XCMP_DEVICE_DISPLAY.XCMP_DISPLAY_PORTABLE_MONO:
                case XCMP_DEVICE_DISPLAY.XCMP_DISPLAY_CP200:
                    return 2;//Portable and CP200
                case XCMP_DEVICE_DISPLAY.XCMP_DISPLAY_MOTPRO2100_COLOR:
                    return 4;//MotPro2100/ MotTurbo Mobile/ Also know as XPR 5550E ;
                case XCMP_DEVICE_DISPLAY.XCMP_DISPLAY_APEX4000_COLOR:
                    return 4;//Apex 4000 Series Radio
                default:
                    return 0;
            }
        }

        IEnumerable<DISPLAY_REGION> GetLineEventTrigger()
        {
            yield return (DISPLAY_REGION)GetMaxDisplayLines();
            yield return DISPLAY_REGION.OVERLAY;
        }


        void mototrbo_OnBroadcast(object sender, XNLPacket_XCMP p)
        {
            if ((XCMPOpcodeId)p.XCMP_OpcodeId == XCMPOpcodeId.XCMP_OPCODE_BRDCST_DISPLAY) //0401
            {
                XCMP_DisplayBrdcst msg = null;
                lock (this)
                {
                    msg = new XCMP_DisplayBrdcst(p.GetBytes());
                    Console.WriteLine(msg.ToString());
                    // An overlay drops all stored lines, and any normal line drops the overlay, so
                    // the two are never shown together.
                    if (msg.DisplayRegion == DISPLAY_REGION.OVERLAY)
                    {
                        overlayLine = msg;
                        displayLines.Clear();
                    }
                    else
                    {
                        overlayLine = null;
                        displayLines[msg.DisplayRegion] = msg;
                    }
                }

                if (GetLineEventTrigger().Contains(msg.DisplayRegion))
                {
                    // ToArray runs the lazy GetDisplayLines iterator while the lock is held. The
                    // event is raised after the lock is released.
                    lock (this) currentDisplay = new RadioLCDDisplay(System.Drawing.Color.White, GetDisplayLines().ToArray());
                    OnDisplayUpdate();
                }
            }
            else if ((XCMPOpcodeId)p.XCMP_OpcodeId == XCMPOpcodeId.XCMP_OPCODE_BRDCST_DISPLAY_TEMPLATE)  //0459
            {
                // A template packet that fails to parse is logged and dropped, leaving the current
                // display unchanged.
                try
                {
                    XCMP_DisplayTemplateBrdcst msg = new XCMP_DisplayTemplateBrdcst(p.bytes);
                    UpdateDisplayFromTemplate(msg.DataField);
                }
                catch (Exception ex)
                {
                    FileLogLib.FileLog.Error("RadioDisplayHandle.mototrbo_OnBroadcast:  " + ex.Message);
                }
            }
        }

        void UpdateDisplayFromTemplate(DisplayTemplateDataField dataField)
        {
            // A Squelch template with exactly three lines loses its third line. This changes the
            // caller's data field list in place.
            if (dataField.DispTemplateId == DisplayTemplateType.Squelch && dataField.Lines.Count == 3)
                dataField.Lines.RemoveAt(2);
            

            // Every template line is drawn black, double size and left aligned, and highlighted
            // lines are inverted. The stored region lines and overlay are left untouched.
            var displayLines = new List<RadioDisplayLine>();
            foreach (DisplayTemplateTextLine line in dataField.Lines)
            {
                if (line.IsHighlighted == true)
                {
                    displayLines.Add(new RadioDisplayLine(line.Text, new RadioDisplayStyle(System.Drawing.Color.Black, TextSize.Double, TextAlign.Left, RadioDisplayStyleFlags.Invert)));
                }
                else
                {
                    displayLines.Add(new RadioDisplayLine(line.Text, new RadioDisplayStyle(System.Drawing.Color.Black, TextSize.Double, TextAlign.Left, RadioDisplayStyleFlags.None)));
                }
            }
            lock (this) currentDisplay = new RadioLCDDisplay(System.Drawing.Color.White, displayLines.ToArray());
            OnDisplayUpdate();
        }

        public RadioLCDDisplay GetDisplay()
        {
            // Returns the most recently assigned snapshot. Updates assign a new object rather than
            // changing this one.
            return currentDisplay;
        }

        IEnumerable<RadioDisplayLine> GetDisplayLines()
        {
            //Overlay over anything else
            if (overlayLine!=null)
            {
                yield return GetDisplayLine(overlayLine);
                yield break;
            }

            //Normal text
            foreach (var line in displayLines.Values.OrderBy(l=>l.DisplayRegion))
            {
                var text = GetDisplayLine(line);

                if (GetMaxDisplayLines() == 2)
                {//Lite Systems
                    yield return text;
                }
                else if (GetMaxDisplayLines() == 4)
                {//Mobile system u1=ch name, u3=RSSI, u4=other
                    if (!String.IsNullOrWhiteSpace(text.Text))
                        if (!(line.DisplayRegion == DISPLAY_REGION.LINE_4 && text.Text.Contains("N/A")))
                            yield return text;
                }
            }
        }

        RadioDisplayLine GetDisplayLine(XCMP_DisplayBrdcst msg)
        {
            // Font size 0, 1 and 2 map to Normal, Double and Triple, and alignment 0, 1 and 2 map
            // to Left, Right and Center. Any other value falls back to Normal or Left. Bold and
            // inverted combine as flags, and a null message gives an empty black line.
            if (msg != null)
            {
                TextSize size = TextSize.Normal;
                if (msg.FontSize == 0) size = TextSize.Normal;
                if (msg.FontSize == 1) size = TextSize.Double;
                if (msg.FontSize == 2) size = TextSize.Triple;

                TextAlign align = TextAlign.Left;
                if (msg.FontAlign == 0) align = TextAlign.Left;
                if (msg.FontAlign == 1) align = TextAlign.Right;
                if (msg.FontAlign == 2) align = TextAlign.Center;

                RadioDisplayStyleFlags flags = RadioDisplayStyleFlags.None;
                if (msg.FontBold) flags |= RadioDisplayStyleFlags.Bold;
                if (msg.FontInverted) flags |= RadioDisplayStyleFlags.Invert;

                return new RadioDisplayLine(msg.PlainText,
                    new RadioDisplayStyle(System.Drawing.Color.Black, size, align, flags));
            }
            else return new RadioDisplayLine("",System.Drawing.Color.Black);
        }

        RadioDisplayLine GetDisplayLine(DisplayTemplateTextLine text)
        {
            return new RadioDisplayLine("", System.Drawing.Color.Black);
        }
    }
}
