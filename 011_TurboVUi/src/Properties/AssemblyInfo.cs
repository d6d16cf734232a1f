using System.Runtime.CompilerServices;

// The tests start the server's radio part past the licence check (TurboVUi_Gateway_Server.StartRadio).
[assembly: InternalsVisibleTo("Tests")]
