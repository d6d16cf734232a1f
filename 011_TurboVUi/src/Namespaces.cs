// Shared.TaskTimer, which the watchdog, USB update and MotoTrbo connection name, is 001's timer.
global using TaskTimer = AsyncSocket.TaskTimer;
// DelayedCallback, which GenericRadioCall names with no using, is 003's.
global using DelayedCallback = ValneTia.Timing.DelayedCallback;
// LinkedListStream, which the RTP client names with only Shared, is 003's.
global using LinkedListStream = ValneTia.IO.Streaming.LinkedListStream;
// CurrentCallState names the SDK's XCMP namespace by its last part, under "using mototrbo_lib".
global using XCMP = mototrbo_lib.XCMP;

// Namespaces that using lines name and whose files are not in the build yet (or hold no
// types): declared here so those using lines resolve.
namespace TurboVUi.Radio_Adapters.MotoTrbo { }
namespace TurboVUi.Radio_Adapters.GenericRadio { }
namespace TurboVUi.Radio_Adapters.Kenwood { }
namespace TurboVUi.Radio_Adapters.Calviria.Mobile { }
namespace TurboVUi_Client { }
namespace TurboVUi.Configuration { }
namespace mototrbo_lib.library { }
namespace ValneTia.DSPUtility.WaveLibMixer { }
namespace ValneTia.AudioUtility { }
namespace ValneTia.Serialization { }
namespace TurboVUi.Serialization { }
namespace TurboVUi.Tones { }
namespace DrabeLio.Radios.Kenwood.Models.Sent { }
namespace Calviria.Radio_Adapters.Calviria_Common { }
namespace Radio_Adapters.Kenwood_NEXEDGE.Common_Functions.ICU_Testing { }
namespace mototrbo_lib.Primitives { }
