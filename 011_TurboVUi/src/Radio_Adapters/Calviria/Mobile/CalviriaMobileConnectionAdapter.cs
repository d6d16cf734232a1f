/*
 * Bridges a Calviria mobile radio control to IRadioConnection. It relays the control's connection
 * flag as events and reads identity and firmware details from the radio information manager. It
 * also parses the firmware string into a RadioVersion. It subscribes to the control in the
 * constructor, and Dispose must be called to detach from it and release the route configurator.
 */
using System;
using Calviria.Mobile;
using TurboVUi.Configuration;


namespace TurboVUi.Radio_Adapters.Calviria.Mobile
{
    /// <summary>
    /// Adapts a Calviria mobile radio control to IRadioConnection. It turns its single connected flag
    /// into separate Connected and Disconnected events, and it holds the CAI route table
    /// configuration for the USB network adapter while it is alive.
    /// </summary>
    public class CalviriaMobileConnectionAdapter : IRadioConnection, IDisposable
    {
        /// <summary>
        /// The public events only add and remove handlers on these private events, so that
        /// radioControl_RadioConnected can check them for null and raise them.
        /// </summary>
        private event IRadioDel innerConnected;
        public event IRadioDel Connected
        {
            add
            {
                innerConnected += value;
            }
            remove
            {
                innerConnected -= value;
            }
        }

        private event IRadioDel innerDisconnected;
        public event IRadioDel Disconnected
        {
            add
            {
                innerDisconnected += value;
            }
            remove
            {
                innerDisconnected -= value;
            }
        }

        /// <summary>
        /// Network adapter name given to the route configurator to pick the interface whose CAI
        /// route table is set up.
        /// </summary>
        private const string CalviriaAdapterName = "Digital Remote NDIS Device";

        private readonly global::Calviria.Mobile.CalviriaMobileRadioControl radioControl;
        private readonly global::Calviria.Mobile.RadioInformationManager radioInformation;
        private readonly CAIRouteTableConfigurator routeConfigurator;

        private readonly IRadio radio;
        private readonly uint radioId;

        public CalviriaMobileConnectionAdapter(IRadio radio, uint radioid, byte caiGroup, byte caiNetworkId, global::Calviria.Mobile.RadioInformationManager radioInfo, global::Calviria.Mobile.CalviriaMobileRadioControl radioControl)
        {
            if (radio == null) throw new ArgumentNullException("radio");
            if (radioInfo == null) throw new ArgumentNullException("radioInfo");
            if (radioControl == null) throw new ArgumentNullException("radioControl");

            this.radioId = radioid;
            this.radio = radio;
            this.radioInformation = radioInfo;
            this.radioControl = radioControl;
            // Subscribing here ties the control to this adapter until Dispose removes the handler.
            this.radioControl.RadioConnected += new Action<global::Calviria.Mobile.CalviriaMobileRadioControl, bool>(radioControl_RadioConnected);

            // Built last, after the argument checks, so a null argument throws before any route
            // configuration happens.
            routeConfigurator = new CAIRouteTableConfigurator(CalviriaAdapterName, caiGroup, caiNetworkId);
        }

        /// <summary>
        /// Subscribers receive the IRadio given to the constructor, not the Calviria control that
        /// raised the event.
        /// </summary>
        private void radioControl_RadioConnected(global::Calviria.Mobile.CalviriaMobileRadioControl radioControl, bool connected)
        {
            if (connected)
            {
                if (innerConnected != null)
                {
                    innerConnected(radio);
                }
            }
            else
            {
                if (innerDisconnected != null)
                {
                    innerDisconnected(radio);
                }
            }
        }

        /// <summary>
        /// Reads the control's live state, not the last event this adapter raised.
        /// </summary>
        public bool IsRadioConnected()
        {
            return radioControl.IsConnected;
        }

        public uint GetRadioId()
        {
            return radioId;
        }

        public string GetRadioModel()
        {
            return radioInformation.RadioModel;
        }



        public string GetRadioSerialNumber()
        {
            return radioInformation.SerialNumber;
        }

    
        /// <summary>
        /// Expects exactly four dot-separated fields, skips the first and parses the other three.
        /// For example, "A.1.2.3" gives RadioVersion(1, 2, 3, "A.1.2.3"). Any other field count
        /// gives 0.0.0 with an empty string.
        /// </summary>
        public RadioVersion GetRadioVersion()
        {
            string firmware = radioInformation.Firmware;

            string[] sep = firmware.Split('.');
            if (sep.Length == 4)
            {
                int[] numbers = new int[3];
                for (int i = 1; i < sep.Length; i++)
                {
                    try
                    {
                        // A field that fails to parse is left at 0 and does not stop the others,
                        // so "A.1.x.3" gives 1, 0, 3.
                        numbers[i - 1] = int.Parse(sep[i]);
                    }
                    catch { }
                }

                return new RadioVersion(numbers[0], numbers[1], numbers[2], firmware);
            }
            else return new RadioVersion(0, 0, 0, "");
        }

        /// <summary>
        /// Detaches from the control before disposing the configurator, so no further connection
        /// events reach this adapter.
        /// </summary>
        public void Dispose()
        {
            radioControl.RadioConnected -= radioControl_RadioConnected;
            routeConfigurator.Dispose();
        }
    }
}
