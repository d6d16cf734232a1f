// Namespaces that using lines name and whose files are not in the build yet (or hold no
// types): declared here so those using lines resolve.
namespace TurboVUi.Radio_Adapters.MotoTrbo { }
namespace TurboVUi.Radio_Adapters.GenericRadio { }
namespace TurboVUi.Radio_Adapters.Kenwood { }
namespace TurboVUi.Radio_Adapters.Calviria.Repeater { }
namespace TurboVUi.Radio_Adapters.Calviria.Mobile { }
namespace Calviria.Repeater { }
namespace mototrbo_lib.library { }
